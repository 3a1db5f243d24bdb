/*
 * A static caption that joins the IInput family, so forms can lay it out, bind it and read it like
 * an input. Its Value is simply its Text, binding goes through the Text property, and Check always
 * passes because a label takes no input. The explicit IInput members forward position, size, focus
 * and events to the inherited Label.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    /// <summary>
    /// The base class is fully qualified because, inside this namespace, plain Label resolves to
    /// the field-description struct used by the Label property.
    /// </summary>
    public class WLabel : System.Windows.Forms.Label, IInput
    {
        public WLabel()
        {

        }


        #region IInput Members

        public string BindingProperty
        {
            get { return "Text"; }
        }

        /// <summary>
        /// Setting a non-string gives null Text, so an int 5 does not show "5"; reads return the
        /// current Text.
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

        /// <summary>
        /// A plain stored flag; unlike in WDateTimePicker, setting it does not change Enabled.
        /// </summary>
        public bool ReadOnly { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Bindable(false)]
        public Label Label { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// A label accepts no input, so it never fails validation.
        /// </summary>
        public bool Check()
        {
            return true;
        }

        #endregion

        #region IInput 成员

        /// <summary>
        /// The explicit IInput members forward to the inherited Label members.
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

        /// <summary>
        /// Handlers attached through IInput go straight onto the label's own events, and removing
        /// one needs the same delegate.
        /// </summary>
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
        #endregion
    }
}
