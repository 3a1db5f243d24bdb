/*
 * A lookup row that titles a shopping page type, with the pages that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class ShoppingPageType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ShoppingPageTypeId { get; set; }
        public string Title { get; set; }
        public  ICollection<ShoppingPage> ShoppingPages { get; set; }
    }
}
