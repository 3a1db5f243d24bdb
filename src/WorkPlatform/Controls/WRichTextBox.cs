/*
 * A rich text box in the IInput family whose Value is its plain Text and whose required-field
 * check rejects empty text. While editable, it tints its background on gaining focus and restores
 * it on losing focus; read-only boxes keep their colour. ReadOnly and BorderStyle pass straight
 * through to the base control, and the explicit IInput members forward position, size, focus and
 * events to it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    public class WRichTextBox : RichTextBox, IInput
    {
        public WRichTextBox()
        {
        }

        #region IInput Members

        /// <summary>
        /// Exposes plain Text, so formatting does not travel through Value; setting a non-string
        /// clears the box.
        /// </summary>
        public object Value
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value as string;
            }
        }

        public string BindingProperty
        {
            get { return "Text"; }
        }
        #endregion

        #region IInput 成员

        /// <summary>
        /// Skipped when read-only, so a box that cannot be edited never looks active.
        /// </summary>
        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            if (ReadOnly)
            {
                return;
            }
            BackColor = System.Drawing.Color.LemonChiffon;
        }

        /// <summary>
        /// Restores the standard window colour, but only for an editable box.
        /// </summary>
        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            if (ReadOnly)
            {
                return;
            }
            BackColor = System.Drawing.SystemColors.Window;
        }


        /// <summary>
        /// Only passes the change to the base class; the colour rule lives in the focus handlers.
        /// </summary>
        protected override void OnReadOnlyChanged(System.EventArgs e)
        {
            base.OnReadOnlyChanged(e);
        }
        #region IInput 成员

        /// <summary>
        /// The field description whose AllowNull drives Check; it is hidden from the designer and
        /// not written into form designer code.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(false)]
        public Label Label
        {
            get; set;
        }

        /// <summary>
        /// Names the ProjectInfo property that Common.SetValue writes this control's value into.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// A required field fails only on exactly empty Text; a single space counts as filled.
        /// </summary>
        public bool Check()
        {
            if (Label.AllowNull == AllowNull.否 && Text == "")
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IInput 成员


        /// <summary>
        /// The explicit IInput members forward to the inherited rich text box members.
        /// </summary>
        string IInput.Name
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        int IInput.Left
        {
            get
            {
                return Left;
            }
            set
            {
                Left = value;
            }
        }

        int IInput.Top
        {
            get
            {
                return Top;
            }
            set
            {
                Top = value;
            }
        }

        int IInput.Height
        {
            get
            {
                return Height;
            }
            set
            {
                Height = value;
            }
        }

        int IInput.Width
        {
            get
            {
                return Width;
            }
            set
            {
                Width = value;
            }
        }

        Padding IInput.Margin
        {
            get
            {
                return Margin;
            }
            set
            {
                Margin = value;
            }
        }

        Padding IInput.Padding
        {
            get
            {
                return Padding;
            }
            set
            {
                Padding = value;
            }
        }

        event System.EventHandler IInput.Click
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
        /// Read-only uses the base ReadOnly, so the box stays enabled and its text can still be
        /// selected.
        /// </summary>
        bool IInput.ReadOnly
        {
            get
            {
                return ReadOnly;
            }
            set
            {
                ReadOnly = value;
            }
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
#endregion
