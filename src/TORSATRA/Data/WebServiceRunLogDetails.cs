/*
 * Logs one web service call within a run: the request and response text, a status, the method
 * type, the workflow step run it served, and timestamps before and after the call.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebServiceRunLogDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WebServiceRunLogDetailsId { get; set; }
        public long? WebServiceRunLogId { get; set; }
        public string InputData { get; set; }

        public string ResultData { get; set; }


        public string Status { get; set; }
        public int? WebServiceMethodTypeId { get; set; }

        public long? WorkFlowRunLogDetailsId { get; set; }
        /// <summary>
        /// Both timestamps are nullable, so either can be stored without the other.
        /// </summary>
        public DateTime? BeforeCallWebService { get; set; }
        public DateTime? AfterCallWebService { get; set; }

        public virtual WebServiceRunLog CurrentWebServiceRunLog { get; set; }
        public virtual WebServiceMethodType CurrentWebServiceMethodType { get; set; }
        public virtual WorkFlowRunLogDetails CurrentWorkFlowRunLogDetails { get; set; }
    }
}
