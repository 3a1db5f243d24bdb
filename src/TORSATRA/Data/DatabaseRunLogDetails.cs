/*
 * Holds one database call inside a run log: the input sent, the result and status text returned,
 * the command type and workflow step involved, and timestamps taken before and after the call.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class DatabaseRunLogDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long DatabaseRunLogDetailsId { get; set; }

        public long? DatabaseRunLogId { get; set; }

        /// <summary>
        /// There is no StringLength here, so the input and result text carry no limit from
        /// annotations.
        /// </summary>
        public string InputData { get; set; }

        public string ResultData { get; set; }

        public string Status { get; set; }
        public int? CommandTypeId { get; set; }
        public long? WorkFlowRunLogDetailsId { get; set; }

        public DateTime? BeforeCallDatabase { get; set; }

        public DateTime? AfterCallDatabase { get; set; }

        public virtual DatabaseRunLog CurrentDatabaseRunLog { get; set; }
        public virtual CommandType CurrentCommandType { get; set; }
        public virtual WorkFlowRunLogDetails CurrentWorkFlowRunLogDetails { get; set; }

    }
}
