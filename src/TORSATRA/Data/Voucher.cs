using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A voucher of a voucher type, in a voucher status.
    /// </summary>
    public class Voucher
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long VoucherId { get; set; }
        public int? VoucherStatusId { get; set; }
        public int? VoucherTypeId { get; set; }
        public virtual VoucherStatus CurrentVoucherStatus { get; set; }
        public virtual VoucherType CurrentVoucherType { get; set; }
    }
}
