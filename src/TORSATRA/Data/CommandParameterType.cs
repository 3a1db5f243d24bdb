/*
 * A lookup row that gives a command parameter type a generated id and a title of up to 100
 * characters, with the parameters that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class CommandParameterType
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CommandParameterTypeId { get; set; }
        [StringLength(100)]
        public string Title { get; set; }
        public ICollection<CommandParameter> CommandParameters { get; set; }
    }
}
