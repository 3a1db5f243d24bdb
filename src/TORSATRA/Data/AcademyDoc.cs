/*
 * Holds only its identity key; the database assigns AcademyDocId when a row is inserted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// An academy document.
    /// </summary>
    public class AcademyDoc
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AcademyDocId { get; set; }
    }
}
