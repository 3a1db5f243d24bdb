/*
 * Replaces default tree node drawing with plain text in the node's font, or the control's font,
 * and the node's fore color, and repaints the whole control when scrolling, expanding or
 * collapsing could leave rows drawn at old positions.
 */
using System.Windows.Forms;
using System.Drawing;

namespace WorkPlatform
{
    public class TreeView : System.Windows.Forms.TreeView
    {
        TreeNode LastTopNode;

        public TreeView()
        {
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor,
                true);
        }
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            // A changed TopNode means the list scrolled, so the whole control is invalidated to
            // redraw every visible row.
            if (TopNode != LastTopNode)
            {
                LastTopNode = TopNode;
                Invalidate();
            }
            // Nodes with empty Bounds get no text drawn here.
            if (e.Node.Bounds != Rectangle.Empty)
            {
                Font fnt = e.Node.NodeFont;
                if (fnt == null)
                    fnt = Font;
                using (Brush brush = new SolidBrush(e.Node.ForeColor))
                {
                    e.Graphics.DrawString(e.Node.Text, fnt, brush, e.Bounds);
                }
                e.DrawDefault = false;
            }
        }
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            Invalidate();
        }
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCollapse(e);
            Invalidate();
        }
    }
}
