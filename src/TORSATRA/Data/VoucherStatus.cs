using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A state that a voucher can be in.
    /// </summary>
    public class VoucherStatus
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int VoucherStatusId { get; set; }
        public string Title { get; set; }
        public ICollection<Voucher> Vouchers { get; set; }
    }
}
