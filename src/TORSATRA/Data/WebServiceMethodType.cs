/*
 * A lookup row that titles a web service method type. Both method definitions and web service
 * run-log detail rows refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebServiceMethodType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WebServiceMethodTypeId { get; set; }

        public string Title { get; set; }

        public ICollection<WebServiceMethod> WebServiceMethods { get; set; }
        
        public ICollection<WebServiceRunLogDetails> WebServiceRunLogDetailses { get; set; }
    }
}
