using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A stock-keeping unit of a product type and transaction type.
    /// </summary>
    public class SKUData
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long SKUId { get; set; }
        public string Title { get; set; }
        public int? TransactionTypeId { get; set; }
        public int? TransactionProductTypeId { get; set; }
        public virtual TransactionType CurrentTransactionType { get; set; }
        public virtual TransactionProductType CurrentTransactionProductType { get; set; }
    }
}
