using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A site map entry.
    /// </summary>
    public class SiteMap
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SiteMapId { get; set; }
    }
}
