/*
 * Holds only its identity key; the database assigns MakeIncomePlanId when a plan is inserted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// A make-income plan.
    /// </summary>
    public class MakeIncomePlan
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int MakeIncomePlanId { get; set; }
    }
}
