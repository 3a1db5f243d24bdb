using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A page that a role may open.
    /// </summary>
    public class PageAndRole
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PageAndRoleId { get; set; }
        public string RoleId { get; set; }
        public virtual AspNetRole CurrentAspNetRole { get; set; }
    }
}
