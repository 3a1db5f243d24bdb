/*
 * Entity Framework context for the ASP.NET Core Identity tables keyed on ApplicationUser, with no
 * entities or mappings of its own.
 */
using TORSATRA.Models;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace TORSATRA.Data
{
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call configures the Identity schema, so any custom mappings must come after
            // it.
            base.OnModelCreating(builder);
        }

    }
}
