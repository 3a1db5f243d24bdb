/*
 * Holds only its identity key; the database assigns AdvertisingId when a row is inserted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// An advertisement.
    /// </summary>
    public class Advertising
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AdvertisingId { get; set; }
    }
}
