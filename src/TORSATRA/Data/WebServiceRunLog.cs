/*
 * Header row for one web service run: the service and method called, when it was created and
 * answered, the owning workflow run, and the per-call detail rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace TORSATRA.Data
{
    public class WebServiceRunLog
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WebServiceRunLogId { get; set; }

        public int? WebServiceId { get; set; }

        public int? WebServiceMethodId { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? ResponseDate { get; set; }

        public long? WorkFlowRunLogId { get; set; }
        /// <summary>
        /// This Display attribute applies to CurrentWebServiceMethod below, since attributes attach
        /// to the next member regardless of blank lines.
        /// </summary>
        [Display(Name = "First WebService Method")]

        public virtual WebServiceMethod CurrentWebServiceMethod { get; set; }

        public virtual WorkFlowRunLog CurrentWorkFlowRunLog { get; set; }

        public virtual WebService CurrentWebService { get; set; }
        public ICollection<WebServiceRunLogDetails> WebServiceRunLogDetailses { get; set; }
    }
}
