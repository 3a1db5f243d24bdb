using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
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
        public string Title { get; set; }
    }
}
