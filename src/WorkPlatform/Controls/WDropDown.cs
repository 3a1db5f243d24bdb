/*
 * A combo box filled from a DictionaryItem list read from the Enum file named by Key; it stores an
 * item's Key as its Value and shows its Title. An optional Param control makes it a dependent
 * list: only items whose ParamKey equals the parent's current value are shown, and any change in
 * the parent clears this control's selection. The Value setter and OnDropDown share the cached
 * Data and the isLoaded flag, which together decide when Items must be rebuilt.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WorkPlatform.Controls
{
    public class WDropDown : ComboBox, IInput
    {
        /// <summary>
        /// The parent input whose value filters the list; null means the whole list is used.
        /// </summary>
        IInput param;
        /// <summary>
        /// The contents of the dictionary file, loaded on first use and then reused.
        /// </summary>
        List<DictionaryItem> Data;
        /// <summary>
        /// True once Items holds a non-empty list; a dependent list resets it before each use, so
        /// it is always rebuilt for the parent's current value.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// The items are DictionaryItem structs, so the combo shows Title and its SelectedValue
        /// reads Key.
        /// </summary>
        public WDropDown()
        {
            ValueMember = "Key";
            DisplayMember = "Title";
        }
        public BorderStyle BorderStyle { get; set; }
        /// <summary>
        /// Read-only is emulated by disabling the combo.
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
        /// Tints an editable combo while it has focus; OnLostFocus restores the window colour.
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
        /// Returns the selected item's Key, or "" when nothing is selected, so the result is never
        /// null.
        /// </summary>
        public new object Value
        {
            get
            {
                if (SelectedIndex < 0)
                {
                    return "";
                }
                return ((DictionaryItem)SelectedItem).Key;
            }
            set
            {
                // In the designer no file is read, and only the existing Items are searched.
                if (!DesignMode)
                {
                    if (Data == null)
                    {
                        Data = Common.DropDictionary(this.Key);
                    }

                    List<DictionaryItem> list = Data;
                    if (param != null)
                    {
                        isLoaded = false;
                        string paramKey = param.Value.ToString();
                        list = Data.FindAll(a => a.ParamKey == paramKey);
                    }

                    if (!isLoaded)
                    {
                        Items.Clear();
                        foreach (var item in list)
                        {
                            Items.Add(item);
                        }
                    }

                    // An empty list leaves isLoaded false, so the next set or drop-down tries to
                    // load again.
                    isLoaded = list.Count > 0;
                }

                bool found = false;

                // Key.Equals(object) matches only a string with the same characters, so the int 5
                // does not select the item whose Key is "5"; when nothing matches, the selection
                // is cleared.
                foreach (DictionaryItem item in Items)
                {
                    if (item.Key.Equals(value))
                    {
                        SelectedItem = item;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    SelectedItem = null;
                }
            }
        }
        /// <summary>
        /// Setting a parent subscribes to its change event: a WDropDown parent is watched through
        /// SelectedIndexChanged, any other parent through TextChanged.
        /// </summary>
        public IInput Param
        {
            get
            {
                return param;
            }
            set
            {
                param = value;
                if (param != null)
                {
                    if (param is WDropDown)
                    {
                        (param as WDropDown).SelectedIndexChanged += param_TextChanged;
                    }
                    else
                    {
                        param.TextChanged += param_TextChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Clears this control's selection when the parent changes, because the old choice may not
        /// pass the new filter.
        /// </summary>
        void param_TextChanged(object sender, System.EventArgs e)
        {
            SelectedValue = null;
            Text = null;
        }
        /// <summary>
        /// Names the file under SystemData\Enum that supplies the items, and the ProjectInfo
        /// property that Common.SetValue writes.
        /// </summary>
        public string Key { get; set; }

        #region IInput Members


        public string BindingProperty
        {
            get { return "Value"; }
        }

        /// <summary>
        /// Rebuilds the items just before the list opens, so a dependent list reflects the parent's
        /// value at that moment. For example, with parent value "A" and current Key "A1", the items
        /// are filtered to ParamKey "A" and A1 is reselected; if A1 is no longer in the list,
        /// FindIndex gives -1 and the selection clears.
        /// </summary>
        protected override void OnDropDown(System.EventArgs e)
        {
            if (Data == null)
            {
                Data = Common.DropDictionary(Key);
            }

            List<DictionaryItem> list = Data;
            if (param != null)
            {
                isLoaded = false;
                string paramKey = param.Value.ToString();
                list = Data.FindAll(a => a.ParamKey == paramKey);
            }

            if (!isLoaded)
            {
                object selected = Value;
                Items.Clear();
                foreach (var item in list)
                {
                    Items.Add(item);
                }
                // The refilled list keeps the chosen item selected.
                SelectedIndex = list.FindIndex(a => a.Key.Equals(selected));
            }

            isLoaded = list.Count > 0;
            base.OnDropDown(e);
        }

        /// <summary>
        /// Fails only when the field's Label marks it AllowNull.否 and no item is selected.
        /// </summary>
        public bool Check()
        {
            if (Label.AllowNull == AllowNull.否 && SelectedIndex == -1)
            {
                return false;
            }
            return true;
        }
        [Browsable(false)]
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Label Label { get; set; }

        #endregion

        #region IInput 成员

        /// <summary>
        /// The explicit IInput members forward to the inherited combo box members.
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
                this.TextChanged += value;
            }
            remove
            {
                this.TextChanged -= value;
            }
        }


        /// <summary>
        /// Returns the result of Control.Focus, which is false while ReadOnly has the combo
        /// disabled.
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
