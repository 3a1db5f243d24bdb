/*
 * Fits the date picker to the IInput contract shared by the other input controls, exposing its
 * date as an object Value and mapping ReadOnly onto Enabled. Incoming values are converted to a
 * date, and the value is left as it was when conversion or assignment fails. The explicit IInput
 * members forward position, size, focus and events to the inherited control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    public class WDateTimePicker : DateTimePicker, IInput
    {
        public WDateTimePicker()
        {
        }

        #region IInput Members

        /// <summary>
        /// Read-only is emulated by disabling the control, so a read-only picker is also greyed out
        /// and cannot take focus.
        /// </summary>
        public new bool ReadOnly
        {
            get
            {
                return !Enabled;
            }
            set
            {
                Enabled = !value;
            }
        }
        /// <summary>
        /// A plain stored value that satisfies IInput; nothing in this class passes it to the base
        /// picker.
        /// </summary>
        public BorderStyle BorderStyle { get; set; }
        /// <summary>
        /// Hides the typed DateTime Value behind an object Value, so binding code can treat all
        /// inputs alike; reads return a boxed DateTime.
        /// </summary>
        public new object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Any conversion or range failure is swallowed and the current date is kept: "abc"
                // throws FormatException, and null converts to DateTime.MinValue, which is below
                // the picker's minimum and throws on assignment.
                try
                {
                    base.Value = Convert.ToDateTime(value);
                }
                catch
                {
                }
            }
        }
        public string BindingProperty
        {
            get { return "Value"; }
        }
        /// <summary>
        /// Names the ProjectInfo property that Common.SetValue writes this control's value into.
        /// </summary>
        public string Key { get; set; }
        [Browsable(false)]
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Label Label { get; set; }



        /// <summary>
        /// A picker always holds some date, so the required-field test always passes.
        /// </summary>
        public bool Check()
        {
            return true;
        }
        #endregion

        #region IInput 成员

        /// <summary>
        /// The explicit IInput members forward to the inherited Control members, so renaming or
        /// moving the control through IInput changes the actual control.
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
        /// Handlers added through IInput attach to the control's own event, and removing one needs
        /// the same delegate instance.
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

        event MouseEventHandler IInput.MouseDown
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

        event MouseEventHandler IInput.MouseMove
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

        event MouseEventHandler IInput.MouseUp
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
        /// Returns the result of Control.Focus, which is false when the control cannot take focus,
        /// for example while ReadOnly has disabled it.
        /// </summary>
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
