using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A partner company.
    /// </summary>
    public class PartnerCompanies
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PartnerCompaniesId { get; set; }
        public string Title { get; set; }
    }
}
