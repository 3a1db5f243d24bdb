/*
 * Header row for one shopping page run, with its page id, creation and response times, owning
 * workflow run and detail rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class ShoppingPageRunLog
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ShoppingPageRunLogId { get; set; }

        public int? ShoppingPageId { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? ResponseDate { get; set; }

        public long? WorkFlowRunLogId { get; set; }

        public WorkFlowRunLog CurrentWorkFlowRunLog { get; set; }


        /// <summary>
        /// The setter is internal, so code outside this assembly can read and add to the collection
        /// but cannot replace it.
        /// </summary>
        public ICollection<ShoppingPageRunLogDetails> ShoppingPageRunLogDetailses { get; internal set; }
    }
}
