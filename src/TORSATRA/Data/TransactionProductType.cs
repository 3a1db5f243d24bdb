using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A kind of product that is sold; voucher types are kept as product types of the same id.
    /// </summary>
    public class TransactionProductType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TransactionProductTypeId { get; set; }
        public string Title { get; set; }
        public int? CompanyId { get; set; }
        public double? Profit { get; set; }
        public virtual Company CurrentCompany { get; set; }
        public ICollection<SKUData> SKUDatas { get; set; }
        public ICollection<RoleThreshold> RoleThresholds { get; set; }
        public ICollection<B2BDiscountPlan> B2BDiscountPlans { get; set; }
        public ICollection<DiscountPlan> DiscountPlans { get; set; }
    }
}
