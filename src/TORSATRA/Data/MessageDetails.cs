/*
 * Maps one delivery: a title and body sent to one user over the channel its flags mark, with its
 * creator, its time and whether it arrived.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// One delivery of a message to one user on one channel.
    /// </summary>
    public class MessageDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long MessageDetailsId { get; set; }
        /// <summary>
        /// MessageId is nullable, so a detail row can exist without a parent message.
        /// </summary>
        public long? MessageId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool IsEmail { get; set; }
        public bool IsSMS { get; set; }
        public bool IsNotif { get; set; }
        [StringLength(450)]
        public string ToUserId { get; set; }
        [StringLength(450)]
        public string CreatorUserId { get; set; }
        public bool Deliverd { get; set; }
        public DateTime DateAdded { get; set; }
        public virtual Message CurrentMessage { get; set; }
    }
}
