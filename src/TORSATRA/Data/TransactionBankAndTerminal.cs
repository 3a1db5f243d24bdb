using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A bank and payment terminal that transactions are paid through.
    /// </summary>
    public class TransactionBankAndTerminal
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int BankAndTerminalId { get; set; }
        public string Title { get; set; }
    }
}
