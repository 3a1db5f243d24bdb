/*
 * Maps the site's settings row: title, keywords, description, the admin e-mail, and Instagram and
 * Telegram account fields, keyed by a generated SiteSettingId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// The site's settings.
    /// </summary>
    public class SiteSettings
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SiteSettingId { get; set; }
        public string SiteTitle { get; set; }
        public string Keywords { get; set; }
        public string description { get; set; }
        public string AdminEmail { get; set; }
        public string InstaUser { get; set; }
        public string InstaPass { get; set; }
        public string TelegramBot { get; set; }
        public string TelegramChannel { get; set; }
    }
}
