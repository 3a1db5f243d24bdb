/*
 * Defines one step of a workflow. The step may point at a web service method, a command or a
 * shopping page, and it carries its order, a before-condition status and a link back to an earlier
 * step.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowDetails
    {
        /// <summary>
        /// The identity attribute still applies to WorkFlowDetailsId despite the blank lines.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]



        public int WorkFlowDetailsId { get; set; }
        public int? WorkFlowId { get; set; }

        public string Name { get; set; }

        public int? WorkFlowTypeId { get; set; }

        /// <summary>
        /// This self-reference is nullable, so a step may name an earlier step, and a null value
        /// leaves the step with no predecessor.
        /// </summary>
        public int? BeforeWorkFlowDetailsId { get; set; }

        public int? WebServiceMethodId { get; set; }

        public int? CommandId { get; set; }


        public int? ShoopingPageId { get; set; }

        public int? OrderInWorkFlow { get; set; }
        public string BeforeConditionStatus { get; set; }

        public ICollection<WorkFlowDetailsCondition> WorkFlowDetailsConditions { get; set; }


        public virtual WorkFlow CurrentWorkFlow { get; set; }
        public virtual WorkFlowType CurrentWorkFlowType { get; set; }
        public virtual WorkFlowDetails CurrentBeforeWorkFlowDetails { get; set; }
        public virtual WebServiceMethod CurrentWebServiceMethod { get; set; }

        public virtual ShoppingPage CurrentShoppingPage { get; set; }
        public virtual Command CurrentCommand { get; set; }

        public ICollection<WorkFlowDetails> NextWorkFlowDetailses { get; set; }


        public ICollection<WorkFlowRunLogDetails> WorkFlowRunLogDetailses { get; set; }

        public ICollection<WorkFlowInOutRelation> WorkFlowInOutRelations { get; set; }
        public ICollection<WorkFlowDetailsDefaultParameter> WorkFlowDetailsDefaultParameters { get; set; }

    }
}
