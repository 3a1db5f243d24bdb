/*
 * Maps a message template by its generated id; Messages holds the messages whose TemplateMessageId
 * refers to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A message template.
    /// </summary>
    public class TemplateMessage
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateMessageId { get; set; }
        public ICollection<Message> Messages { get; set; }
    }
}
