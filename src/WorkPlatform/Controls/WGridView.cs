/*
 * Extends DataGridView with a BindingNavigator toolbar, row numbering and multi-level merged
 * column headers. SetSource wraps the data in a BindingSource, creates the navigator above the
 * grid once, and swaps the stock delete button for one that asks before removing the current
 * record. After each data binding, MultiColumnParse splits column names on MultiColumnSeparator
 * into a header tree, records each column's leaf node in _columnList and sizes the header band by
 * the tree depth. OnCellPainting then draws each header cell from its leaf node, and
 * PaintUnitHeader climbs to parent nodes so a merged caption spans all the columns beneath it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using static WorkPlatform.Common;


namespace WorkPlatform.Controls
{
    /// <summary>
    /// 增强型DataGridView
    /// </summary>
    public class WGridView : System.Windows.Forms.DataGridView
    {
        private BindingNavigator bindingNavigator;
        private bool addNewItemEnabled;
        /// <summary>
        /// Maps a column index to the leaf header node that stands for that column; filled by
        /// MultiColumnParse or GetNadirColumnNodes.
        /// </summary>
        private Dictionary<int,GridHeaderTreeNode> _columnList = new Dictionary<int,GridHeaderTreeNode>();
        private TreeView _columnTreeView = null;
        /// <summary>
        /// Number of header levels; it starts at 1 and is only ever raised, so
        /// ColumnHeaderUnitHeight never divides by zero.
        /// </summary>
        private int _columnDeep = 1;

        /// <summary>
        /// 添加按钮使能
        /// </summary>
        public bool AddNewItemEnabled
        {
            get
            {
                return addNewItemEnabled;
            }
            set
            {
                // The button exists only after SetSource; the flag is kept either way and is
                // applied again on every current-cell change.
                if (bindingNavigator != null) bindingNavigator.AddNewItem.Enabled = value;
                addNewItemEnabled = value;
            }
        }

        /// <summary>
        /// 浏览条
        /// </summary>
        public System.Windows.Forms.BindingNavigator BindingNavigator
        {
            get
            {
                return bindingNavigator;
            }
        }

        /// <summary>
        /// 是否允许用户删除行发生变化时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnAllowUserToDeleteRowsChanged(EventArgs e)
        {
            base.OnAllowUserToDeleteRowsChanged(e);
            if (bindingNavigator != null) delete.Enabled = this.AllowUserToDeleteRows;
        }

        /// <summary>
        /// 表格当前单元格发生变化时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            if (bindingNavigator != null)
            {
                // Re-applies the add flag, and enables delete only for an existing, non-new row
                // when user deletion is allowed; with no current row the button is disabled.
                bindingNavigator.AddNewItem.Enabled = AddNewItemEnabled;
                if (CurrentRow == null || CurrentRow.IsNewRow)
                {
                    delete.Enabled = false;
                    return;
                }
                delete.Enabled = AllowUserToDeleteRows;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_columnTreeView != null) _columnTreeView.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 合并表头节点高度
        /// </summary>
        public int ColumnHeaderUnitHeight
        {
            get
            {
                // Integer height of one header level, e.g. a 44-pixel header band with depth 2
                // gives 22.
                return ColumnHeadersHeight / _columnDeep;
            }
        }

        /// <summary>
        /// 编辑数据源
        /// </summary>
        public void EndEditSource()
        {
            bindingSource.EndEdit();
        }

        /// <summary>
        /// 获得合并表头的深度
        /// </summary>
        [Description("设置或获得合并表头树的深度")]
        public int ColumnDeep
        {
            get
            { return _columnDeep; }
        }

        /// <summary>
        /// 多层列分隔符
        /// </summary>
        [Description("获取或设置多层列分隔符")]
        public char MultiColumnSeparator
        {
            // The default '\0' (char.MinValue) means no separator: headers stay single-level and
            // take their text from the label lookup.
            get; set;
        }

        /// <summary>
        /// 节点树用于绘画
        /// </summary>
        [Description("添加合并式单元格绘制的所需要的节点对象")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public TreeView ColumnTreeView
        {
            get
            { return _columnTreeView; }
            set
            {
                // The previous tree view is disposed before the new one is taken; assigning a tree
                // rebuilds the column map from its leaves.
                if (_columnTreeView != null)
                { _columnTreeView.Dispose(); }
                if (value == null)
                { return; }
                _columnTreeView = value;
                _columnList.Clear();
                GetNadirColumnNodes(_columnTreeView.Nodes);
            }
        }

        /// <summary>
        /// 获取最底层的列非线
        /// </summary>
        [Description("获取最底层的列信息")]
        public Dictionary<int,GridHeaderTreeNode> NadirColumnList
        {
            get
            {
                // Returns null when no tree exists or the tree is empty, which OnCellPainting
                // treats as nothing to merge.
                if (_columnTreeView == null)
                {
                    return null;
                }
                if (_columnTreeView.Nodes.Count == 0)
                {
                    return null;
                }
                return _columnList;
            }
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        public System.Windows.Forms.ToolStripButton DeleteItem
        {
            get { return delete; }
        }

        private System.ComponentModel.IContainer components;
        private BindingSource bindingSource;
        private System.Windows.Forms.ToolStripButton delete;

        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="source"></param>
        public void SetSource(object source)
        {
            // Each call makes a new BindingSource; the navigator and its buttons are built only on
            // the first call and are just rebound on later calls.
            bindingSource = new BindingSource();
            bindingSource.DataSource = source;
            if (bindingNavigator == null)
            {
                bindingNavigator = new BindingNavigator(bindingSource);
                bindingNavigator.AddNewItem.Enabled = false;
                bindingNavigator.AddNewItem.Click += new System.EventHandler(this.AddNewItem_Click);

                // The navigator is placed in the grid's parent, docked at the top, so the grid
                // must already have a parent.
                this.Parent.Controls.Add(bindingNavigator);
                bindingNavigator.Dock = DockStyle.Top;

                // The stock delete item is hidden and replaced by this button, which reuses its
                // image but routes clicks through delete_Click for confirmation; it starts
                // disabled until a deletable row is current.
                delete = new System.Windows.Forms.ToolStripButton("删除", bindingNavigator.DeleteItem.Image);
                delete.Click += new System.EventHandler(this.delete_Click);
                bindingNavigator.DeleteItem.Visible = false;

                delete.DisplayStyle = ToolStripItemDisplayStyle.Image;
                delete.Enabled = false;
                bindingNavigator.Items.Add(delete);
            }
            else
            {
                bindingNavigator.BindingSource = bindingSource;
            }
            this.DataSource = bindingSource;
        }

        /// <summary>
        /// Raises the grid's UserAddedRow for the current row when the navigator's add button is
        /// clicked.
        /// </summary>
        private void AddNewItem_Click(object sender, EventArgs e)
        {
            OnUserAddedRow(new System.Windows.Forms.DataGridViewRowEventArgs(CurrentRow));
        }

        private void delete_Click(object sender, EventArgs e)
        {
            // Nothing happens without a current cell or on the new-row placeholder; the prompt
            // shows the 1-based row number, e.g. row index 4 is asked as record 5.
            DataGridViewCell cell = CurrentCell;
            if (cell == null)
            {
                return;
            }
            if (cell.OwningRow.IsNewRow)
            {
                return;
            }
            if (MessageBox.Show(
                this, string.Format("确定删除第 {0} 条记录?", CurrentCell.RowIndex + 1)
                , "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK) return;
            // The row is captured before RemoveCurrent, so UserDeletedRow can still report the row
            // that was removed.
            DataGridViewRow row = cell.OwningRow;
            bindingSource.RemoveCurrent();
            OnUserDeletedRow(new System.Windows.Forms.DataGridViewRowEventArgs(row));
        }

        /// <summary>
        /// 数据绑定完成
        /// </summary>
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            MultiColumnParse();
            SetRowCaption();
        }

        protected override void OnSorted(EventArgs e)
        {
            base.OnSorted(e);
            // Renumbers after sorting so row captions follow the displayed order.
            SetRowCaption();
        }

        /// <summary>
        /// 设置行标题
        /// </summary>
        private void SetRowCaption()
        {
            // Writes 1..RowCount into the row header cells by display position.
            for (int i = 0; i < RowCount; i++)
            {
                DataGridViewRow row = Rows[i];
                row.HeaderCell.Value = (i + 1).ToString();
            }
        }

        /// <summary>
        /// 多分隔符，生成多列头
        /// </summary>
        public void MultiColumnParse()
        {
            // Without a separator, each column's header text is the Title of the label whose Key
            // equals the column name, and no tree is built.
            if (MultiColumnSeparator == char.MinValue)
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    DataGridViewColumn col = Columns[i];
                    Label lb = SystemLabel.Find(a => a.Key == col.Name);
                    col.HeaderText = lb.Title;
                }
                return;
            }
            // Assigning a new TreeView through the property disposes the previous one; the map is
            // cleared and the depth reset before rebuilding.
            ColumnTreeView = new TreeView();
            _columnList.Clear();
            _columnDeep = 1;
            for (int i = 0; i < Columns.Count; i++)
            {
                DataGridViewColumn col = Columns[i];
                // Example with separator '|': columns "A|B", "A|C" and "D" give roots A and D,
                // with A holding leaves B and C; the map gets B, C and D, and the depth becomes 2.
                string[] colTitleArray = col.Name.Split(MultiColumnSeparator);
                
                //创建根节点
                TreeNode[] results = _columnTreeView.Nodes.Find(colTitleArray[0], false);
                GridHeaderTreeNode root;
                // A root already created by an earlier column is reused; a new root counts as a
                // leaf only when the name has a single part.
                if (results.Length > 0)
                {
                    root = (GridHeaderTreeNode)results[0];
                }
                else
                {
                    root = new GridHeaderTreeNode();
                    root.Name = colTitleArray[0];
                    if (colTitleArray.Length == 1)
                    {
                        _columnList.Add(col.Index, root);
                        root.Column = col;
                    }
                    _columnTreeView.Nodes.Add(root);
                }
                if (_columnDeep < colTitleArray.Length)
                { _columnDeep = colTitleArray.Length; }

               // Header text and Tag come from the label keyed by the last name part, so "A|B"
               // shows the title of B.
               Label lb= SystemLabel.Find(a => a.Key == colTitleArray[colTitleArray.Length - 1]);

                col.HeaderText = lb.Title;
                col.Tag = lb;

                //生成多层标题非线节点
                if (colTitleArray.Length > 1)
                {
                    // Walks to, or creates, one child per remaining part, ending on the node for
                    // the last part, which becomes this column's leaf.
                    for (int k = 1; k < colTitleArray.Length; k++)
                    {
                        TreeNode[] results2 = root.Nodes.Find(colTitleArray[k], false);
                        if (results2.Length > 0)
                        {
                            root = (GridHeaderTreeNode)results2[0];
                        }
                        else
                        {
                            GridHeaderTreeNode leaf = new GridHeaderTreeNode()
                            {
                                Name = colTitleArray[k]
                            };
                            root.Nodes.Add(leaf);
                            root = leaf; //下一个层叶子为当前节点
                        }

                    }
                    root.Column = col;
                    _columnList.Add(col.Index, root);
                }
            }
            // The header band is made resizable and set to 22 pixels per level, e.g. 44 for depth
            // 2.
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            ColumnHeadersHeight = 22 * _columnDeep; //默认一层高度为22
        }

        private void GetNadirColumnNodes(TreeNodeCollection nodes)
        {
            // Depth-first walk that maps each childless node by its column index; every leaf must
            // have Column set, and a repeated index makes Dictionary.Add throw.
            foreach (GridHeaderTreeNode node in nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    _columnList.Add(node.Column.Index, node);
                }
                else
                {
                    GetNadirColumnNodes(node.Nodes);
                }
            }
        }

        /// <summary>
        /// 绘画单元格原样式
        /// </summary>
        /// <param name="node">非线节点</param>
        /// <param name="e">绘画对象</param>
        /// <param name="level">层</param>
        public void PaintUnitHeader(GridHeaderTreeNode node, DataGridViewCellPaintingEventArgs e, int level)
        {
            //没有绘画的内容
            if (level == 0)
            {
                // Level counts how many more ancestors may be painted; it starts at the tree
                // depth, drops by one per step up and stops at 0.
                return;
            }
            Rectangle r;
            int width;
            SolidBrush gridBrush = new SolidBrush(this.GridColor);
            SolidBrush colBrush = new SolidBrush(e.CellStyle.BackColor);
            Pen borderP = new Pen(gridBrush);

            // Width spans the leaf columns under the node; a leaf covers every level from its own
            // down to the bottom, while any other node covers one level.
            width = GetUnitHeaderWidth(node);
            int unitheight = node.Nodes.Count == 0 ? (_columnDeep - node.Level) : 1;//决定text显示的位置位置
            // The rectangle starts at the cell's left edge and at the node's level, e.g. with unit
            // height 22 in a depth-2 tree a level-1 leaf is drawn 22 pixels down and 21 tall,
            // while a level-0 leaf is 43 tall.
            r = new Rectangle(e.CellBounds.Left, e.CellBounds.Top + node.Level * ColumnHeaderUnitHeight,
                width - 1, ColumnHeaderUnitHeight * unitheight - 1);
            // Only the hovered column's leaf is filled Azure; parent nodes keep the cell back
            // colour.
            if (_lastColumnIndex >= 0)
            {
                if (node.Nodes.Count == 0 && _lastColumnIndex == e.ColumnIndex)
                {
                    colBrush = new SolidBrush(Color.Azure);
                }
            }
            try
            {
                e.Graphics.FillRectangle(colBrush, r);
                e.Graphics.DrawLine(borderP, r.Left, r.Bottom, r.Right, r.Bottom);
                e.Graphics.DrawLine(borderP, r.Right, r.Top, r.Right, r.Bottom);

                string cap = "";
                // A sort arrow is appended only to the leaf of the sorted column.
                if (SortedColumn != null)
                {
                    if (node.Nodes.Count == 0)
                    {
                        if (SortedColumn.Index == e.ColumnIndex)
                        {
                            cap = SortOrder == SortOrder.Ascending ? " ↑" : " ↓";
                        }
                    }
                }
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;

                e.Graphics.DrawString(node.ShowText + cap, SystemFonts.IconTitleFont,
                    new SolidBrush(e.CellStyle.ForeColor), r, sf);
            }
            catch
            { }
            // A parent is painted only from its first child, starting at that child's cell, so
            // each merged caption is drawn once across the sum of its children's widths.
            if (node.PrevNode == null && node.Parent != null)
            {
                PaintUnitHeader((GridHeaderTreeNode)node.Parent, e, level - 1);
            }
        }

        /// <summary>
        /// 绘制合并后的多重列
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (MultiColumnSeparator == char.MinValue)
            {
                base.OnCellPainting(e);
                return;
            }
            // Data cells return without calling base and without setting Handled, so the grid
            // paints them itself; row header cells and single-level headers take the base path.
            if (e.RowIndex > -1 && e.ColumnIndex > -1)
            { return; } //数据行
            if (e.ColumnIndex < 0)
            {
                base.OnCellPainting(e);
                return;
            }
            if (_columnDeep == 1) //一维不需重绘
            {
                base.OnCellPainting(e);
                return;
            }
            if (e.RowIndex == -1)
            {
                // Header cells with no tree, no leaf for the column, or in design mode return
                // without setting Handled, so they get default painting.
                if (NadirColumnList == null)
                {
                    return;
                }
                if (!NadirColumnList.ContainsKey(e.ColumnIndex))
                {
                    return;
                }
                GridHeaderTreeNode node = NadirColumnList[e.ColumnIndex];
                if (node == null)
                {
                    return; 
                }
                if (this.DesignMode)
                {
                    return;
                }
                PaintUnitHeader(node, e, _columnDeep);
                // Handled stops the grid from painting its own header over the merged one.
                e.Handled = true;

            }
        }

        /// <summary>
        /// 获得合并单元单元头的长度
        /// </summary>
        /// <param name="node">非线节点</param>
        /// <returns>长度整数</returns>
        private int GetUnitHeaderWidth(GridHeaderTreeNode node)
        {
            // Recursively sums leaf column widths, e.g. leaves of 80 and 60 pixels give a parent
            // 140.
            int w = 0;
            if (node.Nodes.Count == 0)
            {
                return node.Column.Width;
            }
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                w += GetUnitHeaderWidth((GridHeaderTreeNode)node.Nodes[i]);
            }
            return w;
        }

        /// <summary>
        /// Column index of the header cell under the mouse, or -1 when the mouse is over a data
        /// cell or has left; PaintUnitHeader uses it for the hover fill.
        /// </summary>
        private int _lastColumnIndex = -1; //最后一次绘画的列 
        /// <summary>
        /// 鼠标进入单元格触发事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseEnter(e);
            if (e.RowIndex >= 0)
            {
                _lastColumnIndex = -1;
                return;
            }
            _lastColumnIndex = e.ColumnIndex;
        }

        /// <summary>
        /// 鼠标离开单元格触发事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseLeave(e);
            _lastColumnIndex = -1;
        }

        /// <summary>
        /// 获取数据源表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetSourceTable()
        {
            // Builds an empty table whose schema mirrors the grid columns; no rows are copied.
            System.Data.DataTable t = new System.Data.DataTable();
            for (int i = 0; i < ColumnCount; i++)
            {
                DataGridViewColumn col = Columns[i];
                Type type = col.ValueType;
                if (type == null) type = typeof(string);
                // Button columns and columns whose DataPropertyName is "-" are left out; a column
                // is named by its DataPropertyName, or by its Name when that is empty, and a
                // missing value type becomes string.
                if (col is DataGridViewButtonColumn || col.DataPropertyName == "-")
                {
                    continue;
                }
                System.Data.DataColumn column = new System.Data.DataColumn(string.IsNullOrEmpty(col.DataPropertyName)?col.Name:col.DataPropertyName, type);
                // Attribute mapping makes the column serialize as an XML attribute when the table
                // is written as XML.
                column.ColumnMapping = System.Data.MappingType.Attribute;
                t.Columns.Add(column);
            }
            return t;
        }
    }

    /// <summary>
    /// Header tree node that keeps the grid column it stands for when it is a leaf.
    /// </summary>
    public class GridHeaderTreeNode : TreeNode
    {
        /// <summary>
        /// 所在的列
        /// </summary>
        public DataGridViewColumn Column { get; set; }

        /// <summary>
        /// 显示的文本
        /// </summary>
        public string ShowText
        {
            get
            {
                // Shows the label Title keyed by the node name, falling back to the name itself
                // when the title is null or empty.
                string s = SystemLabel.Find(a => a.Key == Name).Title;
                if (s != null && s != "") return s;
                return Name;
            }

        }
    }
}
