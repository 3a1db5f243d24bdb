/*
 * Holds only its identity key; the database assigns AcademyAparatId when a row is inserted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// An academy video.
    /// </summary>
    public class AcademyAparat
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AcademyAparatId { get; set; }
    }
}
