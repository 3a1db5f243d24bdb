/*
 * Maps one value between parameters of a workflow step. Each side may be a command parameter, a
 * web service parameter or a shopping parameter name, and the row also holds a default value and a
 * list flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WorkFlowInOutRelation
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkFlowInOutRelationId { get; set; }

        public int? WorkFlowDetailsId { get; set; }
        /// <summary>
        /// Two links join this type to CommandParameter and two join it to WebServiceParam, so EF
        /// conventions cannot pair them with the ForIn and ForOut collections by name alone.
        /// </summary>
        public int? InCommandParameterId { get; set; }
        public int? InWebServiceParamId { get; set; }
        [StringLength(50)]
        public string InShoppingParamName { get; set; }
        public int? OutCommandParameterId { get; set; }
        public int? OutWebServiceParamId { get; set; }
        [StringLength(50)]
        public string OutShoppingParamName { get; set; }

        public string DefualtValue { get; set; }
        public bool IsList { get; set; }

        public virtual WorkFlowDetails CurrentWorkFlowDetails { get; set; }

        public virtual CommandParameter CurrentInCommandParameter { get; set; }

        public virtual WebServiceParam CurrentInWebServiceParam { get; set; }

        public virtual CommandParameter CurrentOutCommandParameter { get; set; }

        public virtual WebServiceParam CurrentOutWebServiceParam { get; set; }
    }
}
