/*
 * Stores a default value for one parameter of a workflow step, where the parameter may be a web
 * service parameter or a command parameter. Both keys are nullable, and Value has no limit from
 * annotations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowDetailsDefaultParameter
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowDetailsDefaultParameterId { get; set; }

        public int? WorkFlowDetailsId { get; set; }
        public int? WebServiceParameterId { get; set; }
        public int? CommandParameterId { get; set; }
        public string Value { get; set; }





        public virtual WorkFlowDetails CurrentWorkFlowDetails { get; set; }
        public virtual WebServiceParam CurrentWebServiceParam { get; set; }
        public virtual CommandParameter CurrentCommandParameter { get; set; }





    }
}
