/*
 * Describes one input or result parameter of a web service method, with its type, default value,
 * body and array flags, and links to the workflow conditions, in/out mappings and default rows
 * that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebServiceParam
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WebServiceParamId { get; set; }
        public int? WebServiceMethodId { get; set; }
        public int? ParamTypeId { get; set; }
        public bool IsInput { get; set; }
        public bool IsBodyParam { get; set; }
         
        public string ParamName { get; set; }

        public string DefaultValue { get; set; }

        public bool IsArray { get; set; }
        /// <summary>
        /// Builds a label from the method name, the direction and the name, so "Login" with IsInput
        /// false and "token" gives "Login Result token". If CurrentWebServiceMethod is not loaded,
        /// the exception is caught and " Result token" is returned, keeping its leading space.
        /// </summary>
        public string FullParamName { get { try
                {
                    return (CurrentWebServiceMethod.MethodName + (IsInput ? " Input " : " Result ") + ParamName);
                }
                catch
                {
                     return ((IsInput ? " Input " : " Result ") + ParamName);
                } } }


        public virtual ParamType CurrentParamType { get; set; }
        public virtual WebServiceMethod CurrentWebServiceMethod { get; set; }


        public ICollection<WorkFlowDetailsCondition> WorkFlowDetailsConditions { get; set; }

        public ICollection<WorkFlowInOutRelation> WorkFlowInOutRelationsForIn { get; set; }

        public ICollection<WorkFlowInOutRelation> WorkFlowInOutRelationsForOut { get; set; }
        public ICollection<WorkFlowDetailsDefaultParameter> WorkFlowDetailsDefaultParameters { get; set; }

    }
}
