/*
 * Holds one stored command as an Entity Framework entity: its text and name, its type and
 * database, and the parameters, workflow steps and run logs that refer back to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class Command
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CommandId { get; set; }
        [StringLength(4000)]
        public string CommandText { get; set; }

        [StringLength(150)]
        public string CommandName { get; set; }

        /// <summary>
        /// This is a plain int, so every row carries a type id, and an unset one stays 0.
        /// </summary>
        public int CommandTypeId { get; set; }

        public int DatabaseId { get; set; }

        public virtual CommandType CurrentCommandType { get; set; }

        public virtual DatabaseObject CurrentDatabaseObject { get; set; }
        public ICollection<CommandParameter> CommandParameters { get; set; }

        public ICollection<WorkFlowDetails> WorkFlowDetailses { get; set; }
        public ICollection<DatabaseRunLog> DatabaseRunLogs { get; set; }

    }
}
