/*
 * Registers a shopping page by name and relative address, with an active flag and an optional
 * type, and lists the workflow steps and page run-log detail rows linked to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class ShoppingPage
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ShoppingPageId { get; set; }
        public int? ShoppingPageTypeId { get; set; }
        public string RelativeAddress { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public virtual ShoppingPageType CurrentShoppingPageType { get; set; }

        public ICollection<WorkFlowDetails> WorkFlowDetailses { get; set; }
        public ICollection<ShoppingPageRunLogDetails> ShoppingPageRunLogDetailses { get; set; }
    }
}
