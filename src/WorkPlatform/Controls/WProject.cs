/*
 * A text box with a drop-button docked on its right, which raises SelectProject when clicked.
 * AllowSelect shows or hides the button, and the button stays square by following the box's
 * height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WorkPlatform.Controls
{
    public class WProject : WTextBox
    {
        Button button;
        /// <summary>
        /// The backing delegate for SelectProject, written by the custom add and remove accessors.
        /// </summary>
        EventHandler SelectProject_Event;
        bool allowSelect;
        public WProject()
        {
            button = new Button();
            button.Visible = false;
            button.Padding = new Padding(0);
            Controls.Add(button);
            button.BackgroundImage = global::WorkPlatform.Properties.Resources.drop;
            button.BackgroundImageLayout = ImageLayout.Zoom;
            button.Dock = DockStyle.Right;
            button.Click += new EventHandler(button_Click);
        }

        public event EventHandler SelectProject
        {
            add
            {
                SelectProject_Event += value;
            }
            remove
            {
                SelectProject_Event -= value;
            }
        }

        void button_Click(object sender, EventArgs e)
        {
            if (SelectProject_Event != null)
            {
                SelectProject_Event(this, e);
            }
        }

        /// <summary>
        /// Keeps the button square, with each side equal to the box height.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            button.Size = new System.Drawing.Size(Height, Height);
        }
        public bool AllowSelect
        {
            get
            {
                return allowSelect;
            }
            set
            {
                allowSelect = value;
                button.Visible = value;
            }
        }

        /// <summary>
        /// Re-applies AllowSelect after a ReadOnly change, so the button's visibility depends only
        /// on AllowSelect.
        /// </summary>
        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            if (AllowSelect)
            {
                button.Visible = true;
            }
            else
            {
                button.Visible = false;
            }
        }
    }
}
