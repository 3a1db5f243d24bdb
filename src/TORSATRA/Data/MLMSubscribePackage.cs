/*
 * Defines a subscription package with a title, a detail text of up to 1000 characters, a duration
 * in days and two amounts held as long integers.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class MLMSubscribePackage
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int MLMSubscribePackageId { get; set; }
        public long Amount { get; set; }
        public int TotalDays { get; set; }
        [StringLength(150)]
        public string Title { get; set; }
        [StringLength(1000)]
        public string PackageDetails { get; set; }
        public long ThresholdAmount { get; set; }
    }
}
