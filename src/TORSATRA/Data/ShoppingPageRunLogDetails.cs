/*
 * Logs one shopping page call within a page run: input and result text, a status, the timestamps
 * before and after the call, and links to the page, the run header and the workflow step run.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class ShoppingPageRunLogDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ShoppingPageRunLogDetailsId { get; set; }
        public long? ShoppingPageRunLogId { get; set; }
        public int? ShoppingPageId { get; set; }
        public string InputData { get; set; }

        public string ResultData { get; set; }


        public string Status { get; set; }
        public DateTime? BeforeCallShoppingPage { get; set; }
        public DateTime? AfterCallShoppingPage { get; set; }
        public long? WorkFlowRunLogDetailsId { get; set; }
        /// <summary>
        /// These navigations are not virtual, so proxy-based lazy loading cannot fill them.
        /// </summary>
        public WorkFlowRunLogDetails CurrentWorkFlowRunLogDetails { get; set; }
        public ShoppingPageRunLog CurrentShoppingPageRunLog { get; set; }
        public ShoppingPage CurrentShoppingPage { get; set; }

    }
}
