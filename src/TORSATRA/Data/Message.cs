/*
 * Maps one sent message with its text, sender and receiver fields, and the channels it went out
 * on. It also holds a count per channel and links to its template, its addressed users and its
 * per-delivery rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A message sent by e-mail, SMS or app notification, with its counts per channel.
    /// </summary>
    public class Message
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long MessageId { get; set; }
        public int? TemplateMessageId { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public bool IsEmail { get; set; }
        public bool IsSMS { get; set; }
        public bool IsAppNotification { get; set; }
        /// <summary>
        /// The counts are nullable, so an uncounted message stores null rather than zero; SendCount
        /// carries the same three numbers as ints.
        /// </summary>
        public int? EmailCount { get; set; }
        public int? SmsCount { get; set; }
        public int? NotifCount { get; set; }
        public virtual TemplateMessage CurrentTemplateMessage { get; set; }
        public ICollection<MessageUser> MessageUsers { get; set; }
        public ICollection<MessageDetails> MessageDetailses { get; set; }
    }
}
