/*
 * A lookup row that titles an operate type. Workflow step conditions refer to it through their
 * CurrentWorkFlowOperateType navigation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowOprarteType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowOprarteTypeId { get; set; }
        public string Title { get; set; }
        public ICollection<WorkFlowDetailsCondition> WorkFlowDetailsConditions { get; set; }
    }
}
