/*
 * Maps a company with a generated id and a name, and reaches the product types whose CompanyId
 * points at it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A company that provides product types.
    /// </summary>
    public class Company
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public ICollection<TransactionProductType> TransactionProductTypes { get; set; }
    }
}
