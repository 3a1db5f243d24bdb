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
    }
}
