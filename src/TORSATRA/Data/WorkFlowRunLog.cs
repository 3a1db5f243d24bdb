/*
 * Header row for one run of a workflow: which workflow, the user id, and when it was created and
 * answered, with the step runs and the database, web service and shopping page run logs under it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowRunLog
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WorkFlowRunLogId { get; set; }
        /// <summary>
        /// This key is nullable, so a run can be logged with no workflow set.
        /// </summary>
        public int? WorkFlowId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ResposeDate { get; set; }
        public string UserId { get; set; }
        public virtual WorkFlow CurrentWorkFlow { get; set; }
        public ICollection<WorkFlowRunLogDetails> WorkFlowRunLogDetailses { get; set; }
        public ICollection<DatabaseRunLog> DatabaseRunLogs { get; set; }
        public ICollection<WebServiceRunLog> WebServiceRunLogs { get; set; }
        public ICollection<ShoppingPageRunLog> ShoppingPageRunLogs { get; set; }
    }
}
