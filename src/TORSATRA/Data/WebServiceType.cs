/*
 * A lookup row that titles a web service type, with the services that carry it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebServiceType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WebServiceTypeId { get; set; }
        public string Title { get; set; }
        public ICollection<WebService> WebServices { get; set; }
    }
}
