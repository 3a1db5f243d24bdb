using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A kind of voucher. Its id is the id of the product type created with it, so the database does not generate it.
    /// </summary>
    public class VoucherType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int VoucherTypeId { get; set; }
        public string Title { get; set; }
        public int? OrderNumber { get; set; }
        public bool IsActive { get; set; }
        public ICollection<Voucher> Vouchers { get; set; }
    }
}
