/*
 * Holds only its identity key; the database assigns AcademyExamId when a row is inserted.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    /// <summary>
    /// An academy exam.
    /// </summary>
    public class AcademyExam
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AcademyExamId { get; set; }
    }
}
