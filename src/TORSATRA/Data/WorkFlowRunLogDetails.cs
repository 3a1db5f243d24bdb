/*
 * Records one step run inside a workflow run: the step, the runner's user id and its create and
 * response times. It gathers the web service, database and shopping page call details and the
 * condition results made for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowRunLogDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WorkFlowRunLogDetailsId { get; set; }
        public long?  WorkFlowRunLogId { get; set; }
        public int?  WorkFlowDetailsId { get; set; }
        public DateTime? CreateDate { get; set; }
        public string UserIdRunner { get; set; }
        public DateTime? ResposeDate { get; set; }
        public virtual WorkFlowRunLog CurrentWorkFlowRunLog { get; set; }
        public virtual WorkFlowDetails CurrentWorkFlowDetails { get; set; }

        public ICollection<WebServiceRunLogDetails> WebServiceRunLogDetailses { get; set; }
        public ICollection<DatabaseRunLogDetails> DatabaseRunLogDetailses { get; set; }

        /// <summary>
        /// The internal setters keep code outside this assembly from replacing these two
        /// collections.
        /// </summary>
        public ICollection<WorkFlowDetailsRunCondition> WorkFlowDetailsRunConditions { get; internal set; }
        public ICollection<ShoppingPageRunLogDetails> ShoppingPageRunLogDetailses { get; internal set; }
    }
}
