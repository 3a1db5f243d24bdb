/*
 * A lookup row that titles a workflow step type, with the steps that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowTypeId { get; set; }
        public string Title { get; set; }
        public ICollection<WorkFlowDetails> WorkFlowDetailses { get; set; }
    }
}
