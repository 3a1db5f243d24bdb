/*
 * Records one database run at header level: which database and command, when it was created and
 * answered, and the workflow run it belongs to, with per-call detail rows underneath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class DatabaseRunLog
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long DatabaseRunLogId { get; set; }
        /// <summary>
        /// The keys are nullable, so a log row can exist without a database, a command or a
        /// workflow run.
        /// </summary>
        public int? DatabaseId { get; set; }
        public int? CommandId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ResponseDate { get; set; }
        public long? WorkFlowRunLogId { get; set; }
     
        public virtual DatabaseObject CurrentDatabaseObject { get; set; }
        [Display(Name = "First Command")]
       
        public virtual Command CurrentCommand { get; set; }
        public virtual WorkFlowRunLog CurrentWorkFlowRunLog { get; set; }
        public ICollection<DatabaseRunLogDetails> DatabaseRunLogDetailses { get; set; }
    }
}
