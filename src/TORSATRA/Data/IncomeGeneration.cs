using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// An income generation item.
    /// </summary>
    public class IncomeGeneration
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int IncomeGenerationId { get; set; }
        public string Title { get; set; }
    }
}
