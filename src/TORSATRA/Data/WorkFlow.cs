/*
 * Defines a named workflow with its creator, creation time and B2B flag, and gathers its steps,
 * its run logs and the B2BDiscountPlan rows linked to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlow
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowId { get; set; }
        public string Name { get; set; }
        public DateTime? CreateDate { get; set; }
        public bool ForB2B { get; set; }

        public string CreatorId { get; set; }
        public ICollection<WorkFlowDetails> WorkFlowDetailses { get; set; }

        public ICollection<WorkFlowRunLog> WorkFlowRunLogs { get; set; }
        
        public ICollection<B2BDiscountPlan> B2BDiscountPlans { get; set; }

    }
}
