/*
 * A masked text box in the IInput family whose Value is its Text and whose required-field check
 * depends on the mask being complete. ReadOnly and BorderStyle pass straight through to the base
 * control. The explicit IInput members forward position, size, focus and events to the inherited
 * control.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace WorkPlatform.Controls
{
    public class WMaskedTextBox : MaskedTextBox, IInput
    {
        public WMaskedTextBox()
        {
        }

        /// <summary>
        /// Names the ProjectInfo property that Common.SetValue writes this control's value into.
        /// </summary>
        public string Key { get; set; }
        public string BindingProperty
        {
            get { return "Text"; }
        }
        /// <summary>
        /// Reads return Text, and only strings are accepted on write; any other type sets null and
        /// clears the box.
        /// </summary>
        public object Value { get { return Text; } set { Text = value as string; } }

        #region IInput Members
        [Browsable(false)]
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Label Label { get; set; }
        /// <summary>
        /// A required field (Label.AllowNull is AllowNull.否) passes only when MaskFull reports
        /// every mask position filled; for example, with a three-digit mask "000", the entry "12"
        /// fails.
        /// </summary>
        public bool Check()
        {
            if (Label.AllowNull == AllowNull.否 && !this.MaskFull)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IInput 成员

        /// <summary>
        /// The explicit IInput members forward to the inherited masked text box members.
        /// </summary>
        string IInput.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        int IInput.Left
        {
            get { return Left; }
            set { Left = value; }
        }

        int IInput.Top
        {
            get { return Top; }
            set { Top = value; }
        }

        int IInput.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        int IInput.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        Padding IInput.Margin
        {
            get { return Margin; }
            set { Margin = value; }
        }

        Padding IInput.Padding
        {
            get { return Padding; }
            set { Padding = value; }
        }

        event System.EventHandler IInput.Click
        {
            add
            {
                Click += value;
            }
            remove
            {
                Click -= value;
            }
        }

        event System.Windows.Forms.MouseEventHandler IInput.MouseDown
        {
            add
            {
                MouseDown += value;
            }
            remove
            {
                MouseDown -= value;
            }
        }

        event System.Windows.Forms.MouseEventHandler IInput.MouseMove
        {
            add
            {
                MouseMove += value;
            }
            remove
            {
                MouseMove -= value;
            }
        }

        event System.Windows.Forms.MouseEventHandler IInput.MouseUp
        {
            add
            {
                MouseUp += value;
            }
            remove
            {
                MouseUp -= value;
            }
        }

        event System.EventHandler IInput.TextChanged
        {
            add
            {
                TextChanged += value;
            }
            remove
            {
                TextChanged -= value;
            }
        }

        /// <summary>
        /// Unlike in WDateTimePicker and WDropDown, read-only keeps the control enabled and uses
        /// the base ReadOnly.
        /// </summary>
        bool IInput.ReadOnly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }

        bool IInput.Focus()
        {
            return Focus();
        }

        event System.EventHandler IInput.GotFocus
        {
            add
            {
                GotFocus += value;
            }
            remove
            {
                GotFocus -= value;
            }
        }
        /// <summary>
        /// BorderStyle set through IInput forwards to the base border setting.
        /// </summary>
        BorderStyle IInput.BorderStyle
        {
            get
            {
                return BorderStyle;
            }
            set
            {
                BorderStyle = value;
            }
        }

        #endregion
    }
}
