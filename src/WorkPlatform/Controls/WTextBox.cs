/*
 * Provides the text inputs used on forms and in grids. WTextBox is a TextBox that implements
 * IInput, forwarding its explicit IInput members straight to the control's own properties and
 * events. It exposes its text as Value, tints its background while focused, and checks required
 * fields against its Label. WNumericUpDown narrows it to numbers by disabling the IME and reading
 * the text as a decimal. DataGridViewNumTextBoxEditingControl hosts that box inside a DataGridView
 * cell: the grid sets its grid and row, and the control validates the text as a number and writes
 * the result back to the current cell once validation is done.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
namespace WorkPlatform.Controls
{
    public class WTextBox : TextBox,IInput
    {
        /// <summary>
        /// Focus highlighting is on by default.
        /// </summary>
        public WTextBox()
        {
            GotFocusChangeColor = true;
        }

        /// <summary>
        /// 获取或设置控件对应的键值
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 数据绑定属性
        /// </summary>
        public virtual string BindingProperty
        {
            // Names the control property that data bindings should target; WNumericUpDown
            // overrides it.
            get
            {
                return "Text";
            }
        }

        /// <summary>
        /// 控件绑定的值
        /// </summary>
        public virtual object Value
        {
            get
            {
                return this.Text;
            }
            // Only string values are shown; anything else fails the as cast and sets Text to null,
            // which a TextBox displays as empty.
            set
            {
                this.Text = value as string;
            }
        }

        public bool GotFocusChangeColor { get; set; }

        //获取焦点改变背景颜色
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Read-only boxes and boxes with highlighting turned off keep their colour; otherwise
            // focus sets LemonChiffon.
            if (this.ReadOnly) return;
            if (!GotFocusChangeColor) return;
            this.BackColor = Color.LemonChiffon;
        }

        //失去焦点改变背径颜色
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Losing focus resets to the system window colour, not to any colour set earlier,
            // under the same two conditions.
            if (this.ReadOnly) return;
            if (!GotFocusChangeColor) return;
            this.BackColor = SystemColors.Window;
        }



        #region IInput 成员

        /// <summary>
        /// 获取或设置控件绑定的字段标签
        /// </summary>
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Label Label { get; set; }

        /// <summary>
        /// 控件信息check
        /// </summary>
        public bool Check()
        {
            // Fails only when the label marks the field as AllowNull.否 and the text is exactly
            // empty, so whitespace passes; Label must be assigned before this is called.
            if (Label.AllowNull == AllowNull.否 && this.Text=="")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The explicit IInput members below forward to the control's own properties, so a caller
        /// holding only the interface moves, sizes and styles the real control.
        /// </summary>
        string IInput.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        int IInput.Left
        {
            get
            {
                return this.Left;
            }
            set
            {
                this.Left = value;
            }
        }

        int IInput.Top
        {
            get
            {
                return this.Top;
            }
            set
            {
                this.Top = value;
            }
        }

        int IInput.Height
        {
            get
            {
                return this.Height;
            }
            set
            {
                this.Height = value;
            }
        }

        int IInput.Width
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;
            }
        }

        Padding IInput.Margin
        {
            get
            {
                return this.Margin;
            }
            set
            {
                this.Margin = value;
            }
        }

        Padding IInput.Padding
        {
            get
            {
                return this.Padding;
            }
            set
            {
                this.Padding = value;
            }
        }

        /// <summary>
        /// Event accessors attach handlers straight to the control's events, so a handler added
        /// through IInput fires on the control and can be removed through IInput again.
        /// </summary>
        event EventHandler IInput.Click
        {
            add
            {
                this.Click += value;
            }

            remove
            {
                this.Click -= value;
            }
        }

        event MouseEventHandler IInput.MouseDown
        {
            add
            {
                this.MouseDown += value;
            }

            remove
            {
                this.MouseDown -= value;
            }
        }

        event MouseEventHandler IInput.MouseMove
        {
            add
            {
                this.MouseMove += value;
            }

            remove
            {
                this.MouseMove -= value;
            }
        }

        event MouseEventHandler IInput.MouseUp
        {
            add
            {
                this.MouseUp += value;
            }

            remove
            {
                this.MouseUp -= value;
            }
        }

        event EventHandler IInput.TextChanged
        {
            add
            {
                this.TextChanged += value;
            }

            remove
            {
                this.TextChanged -= value;
            }
        }

        bool IInput.ReadOnly
        {
            get
            {
                return this.ReadOnly;
            }
            set
            {
                this.ReadOnly = value;
            }
        }

        /// <summary>
        /// Returns the result of Control.Focus, which is false when the control cannot take focus.
        /// </summary>
        bool IInput.Focus()
        {
            return this.Focus();
        }

        event EventHandler IInput.GotFocus
        {
            add
            {
                this.GotFocus += value;
            }

            remove
            {
                this.GotFocus -= value;
            }
        }

        
        BorderStyle IInput.BorderStyle
        {
            get
            {
                return this.BorderStyle;
            }
            set
            {
                this.BorderStyle = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// 数字控件
    /// </summary>
    public class WNumericUpDown : WTextBox
    {
        public WNumericUpDown()
        {
            // The IME is disabled so typed characters go straight into the box.
            this.ImeMode = ImeMode.Disable;
        }

        public bool InterceptArrowKeys { get; set; }

        public decimal Increment { get; set; }

        public decimal Maximum { get; set; }

        public bool ThousandsSeparator { get; set; }

        public override string BindingProperty
        {
            get
            {
                return "Text";
            }
        }
 
        /// <summary>
        /// Reads -1 when there is no number, e.g. "12.5" gives 12.5 and "" gives -1, so a typed -1
        /// cannot be told apart from an empty box.
        /// </summary>
        public decimal ValueNum
        {
            get
            {
                if (this.Text.Length == 0)
                    return -1;
                else
                {
                    // Text that is not a number counts as no number, as an empty box does.
                    decimal num;
                    return Decimal.TryParse(this.Text, out num) ? num : -1;
                }
            }
        }
    }

    /// <summary>
    /// 表格内数字控件
    /// </summary>
    public class DataGridViewNumTextBoxEditingControl : WNumericUpDown, IDataGridViewEditingControl
    {
        /// <summary>
        /// The grid, row and changed flag are stored for the grid, which sets and reads them
        /// through the IDataGridViewEditingControl properties.
        /// </summary>
        private DataGridView dataGridView;
        private int rowIndex;
        private bool valueChanged;

        public DataGridViewNumTextBoxEditingControl()
        {
            // Not a tab stop and no focus tint, so the cell style colours applied by the grid stay
            // visible while editing.
            TabStop = false;
            this.GotFocusChangeColor = false;
        }

        /// <summary>
        /// 获取带格式化值的编辑单元格
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // The raw text is returned for every context, so formatting and parsing both see
            // exactly what was typed.
            return Text;
        }

        /// <summary>
        /// 带格式的单元格值
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting);
            }
            set
            {
                // The value is cast to string, so setting a non-string object throws
                // InvalidCastException; null clears the box.
                Text = (string)value;
            }
        }

        /// <summary>
        /// 为编辑控件应用样式由单元格样式产生
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
            // Any centred alignment maps to Center and any right alignment to Right; left
            // alignments and NotSet fall to Left.
            switch (dataGridViewCellStyle.Alignment)
            {
                case DataGridViewContentAlignment.BottomCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.TopCenter:
                    TextAlign = HorizontalAlignment.Center; //水平
                    break;
                case DataGridViewContentAlignment.BottomRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.TopRight:
                    TextAlign = HorizontalAlignment.Right;
                    break;
                default:
                    TextAlign = HorizontalAlignment.Left;
                    break;
            }
        }

        /// <summary>
        /// 编辑控件表格视图绑定的表格
        /// </summary>
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return this.dataGridView;
            }
            set
            {
                this.dataGridView = value;
            }
        }

        /// <summary>
        /// 绑定到行的编辑控件的行索引
        /// </summary>
        public int EditingControlRowIndex
        {
            get
            {
                return this.rowIndex;
            }
            set
            {
                this.rowIndex = value;
            }
        }

        /// <summary>
        /// 控件值是否发生变化
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return this.valueChanged;
            }
            set
            {
                this.valueChanged = value;
            }
        }

        /// <summary>
        /// 编辑控件指针是什么键
        /// </summary>
        /// <param name="keyData"></param>
        /// <param name="dataGridViewWantsInputKey"></param>
        /// <returns></returns>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Left, Right, Home and End stay with the box for caret movement, with modifiers
            // masked off so Shift+Left counts too; every other key, Up and Down included, goes to
            // the grid.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Right:
                case Keys.Left:
                case Keys.End:
                case Keys.Home:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 表格视图需要重绘单元格时的指针
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }

        /// <summary>
        /// 定义数字类型的控件的BeginEdit方法
        /// </summary>
        /// <param name="selectAll"></param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Uses the stored grid, so EditingControlDataGridView must be set before this is
            // called; the selectAll flag is passed on as the dirty state.
            dataGridView.NotifyCurrentCellDirty(selectAll);
        }

        /// <summary>
        /// 如果EditingControlRowIndex属性的当前行必须重绘时为真
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The control keeps its position when the value changes.
                return false;
            }
        }

        /// <summary>
        /// 输入验证，决定是否为数字
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // Text that is not a decimal is cleared instead of cancelling validation, so focus can
            // still leave and the box ends up empty, e.g. "1a" becomes "".
            if (this.Text != "")
            {
                decimal val = 0.0M;
                if (!Decimal.TryParse(Text, out val))
                {
                    this.Text = "";
                    return;
                }
            }
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            try
            {
                // The grid is reached as the parent of the editing panel that hosts this control;
                // empty text is stored as "0" and other text as typed. If writing fails, the
                // current cell is only marked dirty through the stored grid.
                if (this.Text == "")
                {
                    (this.Parent.Parent as DataGridView).CurrentCell.Value = "0";
                }
                else
                {
                    (this.Parent.Parent as DataGridView).CurrentCell.Value = this.Text;
                }
            }
            catch
            {
                this.dataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}
