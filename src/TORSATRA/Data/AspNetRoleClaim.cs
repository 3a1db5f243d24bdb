using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// Identity's role claim row, as this context sees it.
    /// </summary>
    public class AspNetRoleClaim
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Required]
        public string RoleId { get; set; }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
        public virtual AspNetRole CurrentAspNetRole { get; set; }
    }
}
