/*
 * Holds one condition attached to a workflow step: a source parameter from a web service, a
 * command or a shopping page name, an operate type, a stored value and a false-condition message,
 * each text capped at its StringLength. Run results refer back to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowDetailsCondition
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowDetailsConditionId { get; set; }
        public int? WorkFlowDetailsId { get; set; }

        public int? BeforeConditionParameterId { get; set; }
        public int? BeforeConditionCommandParameterId { get; set; }
        /// <summary>
        /// The StringLength of 50 applies to BeforeConditionShoppingParameterName despite the blank
        /// line.
        /// </summary>
        [StringLength(50)]
      
        public string BeforeConditionShoppingParameterName { get; set; }
        public int? WorkFlowOperateTypeId { get; set; }

        [StringLength(4000)]
        public string BeforeConditionParameterValue { get; set; }

        [StringLength(4000)]
        public string FalseConditionMessage { get; set; }

        public virtual WorkFlowDetails CurrentWorkFlowDetails { get; set; }
        public virtual WorkFlowOprarteType CurrentWorkFlowOperateType { get; set; }
        public virtual WebServiceParam CurrentBeforeConditionParameter { get; set; }
        public virtual CommandParameter  CurrentBeforeConditionCommandParameter { get; set; }
        public ICollection<WorkFlowDetailsRunCondition> WorkFlowDetailsRunConditions { get; internal set; }
    }
}
