/*
 * Holds only its identity key; the database assigns PartnerCompaniesId when a row is inserted.
 */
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
    }
}
