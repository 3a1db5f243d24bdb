/*
 * A text box that shows the Title of a dictionary item while keeping the item's Key as its Value.
 * It uses the same Enum files and parent filtering as WDropDown, but offers no list to pick from.
 * Setting Value stores the key string, loads and caches the dictionary on first use, narrows it by
 * Param's current value when a parent is set, and writes the matching Title into Text. Reading
 * Value returns the stored key, not Text.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    public class WDropLabel : WTextBox, IInput
    {
        /// <summary>
        /// Dictionary entries loaded once from the file named by Key and reused on every set.
        /// </summary>
        List<DictionaryItem> Data;
        /// <summary>
        /// The last key assigned through Value; a non-string value is stored as null.
        /// </summary>
        string value;
        public WDropLabel()
            : base()
        {

        }
        public override string BindingProperty
        {
            get { return "Value"; }
        }

        /// <summary>
        /// Unlike in WDropDown, the parent is read only when Value is set, and a change in the
        /// parent does not clear or refresh the text.
        /// </summary>
        public IInput Param { get; set; }

        public override object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value as  string;
                if (!DesignMode)
                {
                    if (Data == null)
                    {
                        Data = Common.DropDictionary(this.Key);
                    }

                    List<DictionaryItem> list = Data;
                    if (Param != null)
                    {
                        string paramKey = Param.Value.ToString();
                        list = Data.FindAll(a => a.ParamKey == paramKey);
                    }
                    // This tests the setter's argument, not the field. With keys "01" and "02",
                    // setting "02" shows the Title of "02"; when nothing matches, Find returns a
                    // default DictionaryItem whose Title is null, so Text is cleared.
                    if (value != null)
                    {
                        Text = list.Find(a => a.Key == this.value).Title;
                    }
                }
            }
        }

        /// <summary>
        /// DisplayMember and ValueMember are plain stored values; the Value setter always looks
        /// items up by Key and shows Title whatever they hold.
        /// </summary>
        public string DisplayMember
        {
            get;
            set;
        }

        public string ValueMember
        {
            get;
            set;
        }

        #region IInput Members
        /// <summary>
        /// The explicit IInput members forward to the inherited text box members.
        /// </summary>
        string IInput.Name
        {
            get
            {
                return this.Name;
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
        /// ReadOnly set through IInput forwards to the ReadOnly inherited from WTextBox.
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
        /// BorderStyle set through IInput forwards to the inherited border setting.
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
