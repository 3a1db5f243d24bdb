using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A referral (MLM) commission plan: who earns what share, at which layer, for which product and transaction type.
    /// </summary>
    public class MLMPlan
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int MLMPlanId { get; set; }
        public int? LayerLevel { get; set; }
        public long? MinimumAmountSale { get; set; }
        public long? MinimumAmountSaleGift { get; set; }
        public int? TransactionTypeId { get; set; }
        public int? TransactionProductTypeId { get; set; }
        /// <summary>
        /// The commission as a fraction (0.05 is 5%).
        /// </summary>
        public double? Commission { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        [StringLength(450)]
        public string ToUserId { get; set; }
        public int ChildTreshhold { get; set; }
        public long ChildTreshholdGift { get; set; }
        public long ChildMinimumAmountOfSale { get; set; }
        /// <summary>
        /// The commission as the form shows it ("5%"); not stored.
        /// </summary>
        [NotMapped]
        public string CommissionStr { get; set; }
    }
}
