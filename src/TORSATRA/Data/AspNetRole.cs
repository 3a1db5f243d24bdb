/*
 * Maps Identity's role rows into this context, so a role can reach its page permissions, role
 * claims and thresholds through navigation collections.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TORSATRA.Data
{
    /// <summary>
    /// Identity's role row, as this context sees it.
    /// </summary>
    public class AspNetRole
    {
        [StringLength(450)]
        public string Id { get; set; }
        [StringLength(256)]
        public string Name { get; set; }
        [StringLength(256)]
        public string NormalizedName { get; set; }
        public string ConcurrencyStamp { get; set; }
        /// <summary>
        /// PageAndRole and AspNetRoleClaim rows link back to this role through their RoleId.
        /// </summary>
        public ICollection<PageAndRole> PageAndRoles { get; set; }
        public ICollection<AspNetRoleClaim> AspNetRoleClaims { get; set; }
        public ICollection<RoleThreshold> RoleThresholds { get; set; }
    }
}
