/*
 * A lookup row that titles a web service parameter type and lists the parameters that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class ParamType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ParamTypeId { get; set; }
        public string Title { get;set; }

        public ICollection<WebServiceParam> WebServiceParams { get; set; }

    }
}
