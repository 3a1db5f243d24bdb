/*
 * Describes one callable method of a web service: its name, URL and method type, sample input and
 * output text, basic authentication settings, and the parameters, workflow steps and run logs that
 * refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebServiceMethod
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WebServiceMethodId { get; set; }
        public int? WebServiceId { get; set; }
        public string MethodName { get; set; }
        public string Url { get; set; }
        public int? WebServiceMethodTypeId { get; set; }


        public virtual WebService CurrentWebService { get; set; }

        public string InputTextSample { get; set; }

        public string OutputTextSample { get; set; }
        /// <summary>
        /// The user-and-pass text is capped at 250 characters and the basic word at 50.
        /// NeedToBase64 is a separate flag stored beside them.
        /// </summary>
        [StringLength(250)]
        public string BasicAutenticationUserAndPass { get; set; }
        [StringLength(50)]
        public string BasicAutenticationBasicWord { get; set; }

        public bool NeedToBase64 { get; set; }
      
        public virtual WebServiceMethodType CurrentWebServiceMethodType { get; set; }
        public ICollection<WebServiceRunLog> WebServiceRunLogs { get; set; }

        public ICollection<WebServiceParam> WebServiceParams { get; set; }
        public ICollection<WorkFlowDetails> WorkFlowDetailses { get; set; }
    }
}
