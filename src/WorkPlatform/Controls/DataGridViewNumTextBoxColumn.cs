/*
 * Defines a DataGridView column whose cells are edited through the numeric editing control. The
 * column constructor installs DataGridViewNumTextBoxCell as its template. The cell's EditType
 * makes the grid host DataGridViewNumTextBoxEditingControl when a cell enters edit mode, and
 * InitializeEditingControl then seeds that control's text from the cell value.
 */
using System;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    /// <summary>
    /// DataGridView的数字型TextBox列
    /// </summary>
    public class DataGridViewNumTextBoxColumn : DataGridViewColumn
    {
        /// <summary>
        /// Passes a fresh DataGridViewNumTextBoxCell to the base, so rows added to the column clone
        /// that cell type.
        /// </summary>
        public DataGridViewNumTextBoxColumn()
            : base(new DataGridViewNumTextBoxCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DataGridViewNumTextBoxCell.
                if (!(value is DataGridViewNumTextBoxCell))
                {
                    // Rejecting other cell types keeps the column template able to report the
                    // numeric EditType.
                    throw new InvalidCastException("Must be a DataGridViewNumTextBoxCell");
                }
                base.CellTemplate = value;
            }
        }
    }

    /// <summary>
    /// 单元格类型
    /// </summary>
    public class DataGridViewNumTextBoxCell : DataGridViewTextBoxCell
    {

        public DataGridViewNumTextBoxCell()
            : base()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="initialFormattedValue"></param>
        /// <param name="dataGridViewCellStyle"></param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewNumTextBoxEditingControl ctl = this.DataGridView.EditingControl as DataGridViewNumTextBoxEditingControl;
            if (ctl != null)
            {
                // Only cells in a real row and column are seeded; the control shows the value's
                // string, or "1" when the value is null.
                if (this.RowIndex < 0 || this.ColumnIndex < 0) return;
                ctl.Text = Value != null ? Value.ToString() : "1";
            }
        }

        /// <summary>
        /// 编辑模式说明选中单元格这个类必须扩展TextBox
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewNumTextBoxEditingControl);
            }
        }

        /// <summary>
        /// 对象类型保持整洁，不同的对象类型不一样，有类型字符串，日期，等之类
        /// </summary>
        public override Type ValueType
        {
            // Reported as object, so the grid applies no fixed value type to the cell.
            get
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// 新行的默认值
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                return base.DefaultNewRowValue;
            }
        }
    }
}
