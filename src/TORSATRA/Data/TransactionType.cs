using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A kind of transaction; ids 1 to 6 are the system's own.
    /// </summary>
    public class TransactionType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TransactionTypeId { get; set; }
        public string Title { get; set; }
        public ICollection<SKUData> SKUDatas { get; set; }
        public ICollection<DiscountPlan> DiscountPlans { get; set; }
    }
}
