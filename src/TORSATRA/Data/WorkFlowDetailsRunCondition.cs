/*
 * Records the outcome of checking one step condition during a step run: the boolean result, the
 * false-condition message of up to 4000 characters, and timestamps before and after the check.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowDetailsRunCondition
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WorkFlowDetailsRunConditionId { get; set; }
        public int? WorkFlowDetailsConditionId { get; set; }
        public long? WorkFlowRunLogDetailsId { get; set; }

        /// <summary>
        /// This bool is not nullable, so an unset result reads as false.
        /// </summary>
        public bool Result { get; set; }

        [StringLength(4000)]
        public string FalseConditionMessage { get; set; }

      
        public WorkFlowDetailsCondition CurrentWorkFlowDetailsCondition { get; set; }
        public WorkFlowRunLogDetails CurrentWorkFlowRunLogDetails { get; set; }
        public DateTime? BeforeCheckCondtionCall { get; set; }
        public DateTime? AfterCheckCondtionCall { get; set; }
    }
}
