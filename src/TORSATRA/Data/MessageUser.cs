using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A user that a message was addressed to.
    /// </summary>
    public class MessageUser
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long MessageUserId { get; set; }
        public long? MessageId { get; set; }
        public string UserId { get; set; }
        public virtual Message CurrentMessage { get; set; }
    }
}
