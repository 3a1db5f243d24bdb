/*
 * A lookup row that names a command type in at most 50 characters. Both commands and database
 * run-log detail rows point at it by CommandTypeId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class CommandType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CommandTypeId { get; set; }
        [StringLength(50)]
        public string Title { get; set; }
        public ICollection<Command> Commands { get; set; }
        public ICollection<DatabaseRunLogDetails> DatabaseRunLogDetailses { get; set; }
    }
}
