/*
 * Names a target database and keeps its connection string, up to 4000 characters, together with
 * the commands defined against it and the run logs recorded for it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class DatabaseObject
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DatabaseObjectId { get; set; }
        [StringLength(4000)]
        public string ConnectionString { get; set; }

        [StringLength(100)]
        public string Name { get; set; }
        public ICollection<Command> Commands { get; set; }
        public ICollection<DatabaseRunLog> DatabaseRunLogs { get; set; }
    }
}
