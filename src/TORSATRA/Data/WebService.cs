/*
 * Registers a web service by name and base URL, with an optional type, the creator's user id and
 * the creation time, plus its methods and run logs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class WebService
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WebServiceId { get; set; }

        [StringLength(100)]
        public string Name { get; set; }
        [StringLength(4000)]
        public string Url { get; set; }
        public int? WebServiceTypeId { get; set; }
        public string CreatorUserId { get; set; }
        /// <summary>
        /// This DateTime is not nullable, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }


        public virtual WebServiceType CurrentWebServiceType { get; set; }
        public ICollection<WebServiceMethod> WebServiceMethods { get; set; }
        public ICollection<WebServiceRunLog> WebServiceRunLogs { get; set; }
    }
}
