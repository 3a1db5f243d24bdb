/*
 * Maps a transaction as a report row. It holds amounts, bank and terminal, request and response
 * times, phone numbers, status and reference text, and the buyer's user name, e-mail and name.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A sale or payment as the transaction search reports it, with the display text that the report joins in.
    /// </summary>
    public class Transaction
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long TransactionId { get; set; }
        public long Amount { get; set; }
        public long ExtraAmount { get; set; }
        public string ExtraAmountTitle { get; set; }
        public string BankAndTerminal { get; set; }
        public DateTime? DateAdded { get; set; }
        public DateTime? ResponseDate { get; set; }
        public long? FromPhoneNumber { get; set; }
        public long? ToPhoneNumber { get; set; }
        public bool? IsNet { get; set; }
        public int? OpratorId { get; set; }
        public int? SimTypeId { get; set; }
        /// <summary>
        /// Statuses and the product and transaction types are kept as text here, unlike the integer
        /// type ids that SKUData and MLMPlan use.
        /// </summary>
        public string PaymentStatus { get; set; }
        public string ProductStatus { get; set; }
        public string ProductType { get; set; }
        public long? Product_CartId { get; set; }
        public string ReferenceNumber { get; set; }
        public string TraceNumber { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Nullable, so a transaction does not have to belong to a workflow run.
        /// </summary>
        public long? WorkFlowRunId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
    }
}
