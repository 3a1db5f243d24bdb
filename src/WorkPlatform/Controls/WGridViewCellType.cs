/*
 * Supplies a text-box column and cell type for the grid, plus a plain row event class carrying a
 * row index and its bound item.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WorkPlatform.Controls
{
    #region 列文本框列
    /// <summary>
    /// 文本框列
    /// </summary>
    public class WTextBoxColumn : DataGridViewTextBoxColumn
    {

        public override DataGridViewCell CellTemplate
        {
            get
            {
              // Each read of the template returns a new WTextBoxCell; a value given to the setter
              // is stored in the base but not returned here.
              return   new WTextBoxCell();
            }
            set
            {
                base.CellTemplate = value;
            }
        }
    }

    /// <summary>
    /// 文本框Cell
    /// </summary>
    public class WTextBoxCell : DataGridViewTextBoxCell
    {

        public WTextBoxCell()
        {
            btn = new Button();
            Rectangle r = this.ContentBounds;
            btn.Location = new Point(r.Right - 25, r.Top);
        }

        private Button btn;
    }
    #endregion

    /// <summary>
    /// Shares its name with the WinForms class, so code in this namespace writes that one fully
    /// qualified, as WGridView does; the parameterless form leaves RowIndex 0 and DataBoundItem
    /// null.
    /// </summary>
    public class DataGridViewRowEventArgs
    {
        private int rowIndex;

        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
        }

        public DataGridViewRowEventArgs()
        {
        }

        public object DataBoundItem { get; set; }

        public DataGridViewRowEventArgs(int rowIndex, object DataBoundItem) {
            this.rowIndex = rowIndex;
            this.DataBoundItem = DataBoundItem;

        }
    }

}
