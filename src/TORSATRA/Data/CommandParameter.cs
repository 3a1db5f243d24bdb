/*
 * Describes one command parameter, with a default value and an input flag, and links it to the
 * workflow conditions, in/out mappings and default-value rows that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORSATRA.Data
{
    public class CommandParameter
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CommandParameterId { get; set; }
        [StringLength(100)]
        public string Name { get; set; }
        /// <summary>
        /// This read-only label joins the parent command's name and this name with a space, so
        /// "GetUser" and "id" give "GetUser id". If CurrentCommand is not loaded, the exception is
        /// caught and Name alone is returned. It has no setter, so EF conventions leave it
        /// unmapped.
        /// </summary>
        public string FullName { get { try
                {
                    return (CurrentCommand.CommandName + " " + Name); }
                catch
                {
                    return (Name); }
                      
            } }
        public int CommandParamterTypeId { get; set; }
        public int CommandId { get; set; }
        [StringLength(500)]
        public string DefaultValue { get; set; }
        public bool IsInput { get; set; }
        public virtual Command CurrentCommand { get; set; }
        public virtual CommandParameterType CurrentCommandParamterType { get; set; }
        public ICollection<WorkFlowDetailsCondition> WorkFlowDetailsConditions { get; set; }
        public ICollection<WorkFlowInOutRelation> WorkFlowInOutRelationsForIn { get; set; }
        public ICollection<WorkFlowInOutRelation> WorkFlowInOutRelationsForOut { get; set; }
        public ICollection<WorkFlowDetailsDefaultParameter> WorkFlowDetailsDefaultParameters { get; set; }

    }
}
