using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A rule that maps one URL to another.
    /// </summary>
    public class RoutConfig
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RoutConfigId { get; set; }
        public string FromUrl { get; set; }
        public string ToUrl { get; set; }
    }
}
