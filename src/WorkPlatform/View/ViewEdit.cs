/*
 * The project editor that FormEdit hosts. Init builds one input per Label.xml entry that names a
 * ProjectInfo field (editable controls when creating or modifying, WLabel/WDropLabel when viewing),
 * fills them from the project and its data file, and binds the fund-use rows and the attachments
 * to two WGridViews. Save checks the inputs and the name against ProjectList, reports a failure in
 * Info, copies the values back, numbers a new project from CountInfo and calls Create, which writes
 * the project file, the data file and the project's entry in the type's list file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WorkPlatform.Controls;

namespace WorkPlatform.View
{
    /// <summary>
    /// 项目编辑视图
    /// </summary>
    public class ViewEdit : UserControl
    {
        /// <summary>
        /// 视图模式：创建、查看、修改
        /// </summary>
        public enum ViewModel
        {
            /// <summary>
            /// Creating makes a fresh ProjectInfo and Data in Init and lets Save number the project
            /// through NewCode. Viewing builds only labels and makes Save refuse. Modifying reloads
            /// the project from its files and saves it back under the code it already has.
            /// </summary>
            Creating,
            Viewing,
            Modifying
        }

        /// <summary>
        /// 由程序填写、不可编辑的字段
        /// </summary>
        static readonly string[] fixedKeys = { "projyear", "pk_industry", "indycode", "budtcode", "indyname", "indyalias", "projcode" };

        private TabControl tabControl;
        private TabPage tabPageInfo;
        private TabPage tabPageFunds;
        private TabPage tabPageAttachment;
        /// <summary>
        /// gridFunds gets its columns from the UseFunds properties in BindFunds, while
        /// gridAttachment has only the two fixed columns set up in InitializeComponent.
        /// </summary>
        private WGridView gridFunds;
        private WGridView gridAttachment;
        /// <summary>
        /// The button is not placed on a tab page; BindAttachments adds it to gridAttachment's
        /// BindingNavigator bar.
        /// </summary>
        private ToolStripButton buttonAddAttachment;

        /// <summary>
        /// Holds one entry per created control, in Label.xml order. Save walks it twice, once to
        /// check and once to copy values. A later label's ParamKey lookup can only find inputs
        /// already added here.
        /// </summary>
        private List<IInput> inputs = new List<IInput>();
        private ProjectInfo project;
        /// <summary>
        /// Holds UseFunds and AttachmentInfo. AttachmentInfo is handed to gridAttachment directly,
        /// while UseFunds goes through tableFunds and is rebuilt by ReadFunds.
        /// </summary>
        private Data data;
        private DataTable tableFunds;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ViewEdit()
        {
            // Only the tabs, grids and button are built here. CurrentViewModel, CurrentType and
            // Company must be set before Init fills the view.
            this.InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// 当前视图模式
        /// </summary>
        public ViewModel CurrentViewModel { get; set; }

        /// <summary>
        /// 当前项目类型
        /// </summary>
        public string CurrentType { get; set; }

        /// <summary>
        /// 公司相关数据
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// 项目清单，用于重名判断
        /// </summary>
        public List<ProjectInfo> ProjectList { get; set; }

        /// <summary>
        /// 当前项目
        /// </summary>
        public ProjectInfo CurrentProject
        {
            // Null until Init runs; after a Save in Creating mode it carries the projcode that
            // NewCode assigned.
            get
            {
                return project;
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public System.Windows.Forms.Label Info { get; set; }

        /// <summary>
        /// 提示图标
        /// </summary>
        public PictureBox InfoBox { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="pInfo">创建时为父项目对象(提供年度)，查看、修改时为所选项目</param>
        public void Init(ProjectInfo pInfo)
        {
            // Both this branch and the file paths below depend on CurrentViewModel and
            // CurrentType, so they must be set before Init is called.
            if (CurrentViewModel == ViewModel.Creating)
            {
                project = new ProjectInfo();
                object obj = project;
                Common.SetValue(this.Company, ref obj);
                // projyear is assigned after SetValue, so the parent's year is the one the new
                // project keeps.
                project.projyear = pInfo.projyear;
                data = new Data();
            }
            else
            {
                // The project and its data are read from files named by year, code and
                // CurrentType, so pInfo only needs projyear and projcode here.
                project = (ProjectInfo)Common.UserDataDeserializeByPath(
                    FormWorkSpace.projFileName(pInfo.projyear, pInfo.projcode, CurrentType), typeof(ProjectInfo));
                data = (Data)Common.UserDataDeserializeByPath(
                    FormWorkSpace.projDataName(pInfo.projyear, pInfo.projcode, CurrentType), typeof(Data));
            }
            // Either list can be null after deserializing. Both are replaced with empty lists so
            // BindFunds, BindAttachments and ReadFunds can iterate without null checks.
            if (data.UseFunds == null)
            {
                data.UseFunds = new List<UseFunds>();
            }
            if (data.AttachmentInfo == null)
            {
                data.AttachmentInfo = new List<AttachmentBase>();
            }
            CreateInputs();
            BindFunds();
            BindAttachments();
        }

        /// <summary>
        /// 按Label.xml生成输入控件
        /// </summary>
        private void CreateInputs()
        {
            // column is 0 for the left position and 1 for the right; top is the y of the current
            // row.
            bool viewing = CurrentViewModel == ViewModel.Viewing;
            int column = 0;
            int top = 12;
            foreach (Label label in Common.SystemLabel)
            {
                // A label whose Key names no ProjectInfo property gets no control, so Label.xml
                // can hold entries beyond ProjectInfo.
                PropertyInfo pi = typeof(ProjectInfo).GetProperty(label.Key);
                if (pi == null)
                {
                    continue;
                }
                // In Creating or Modifying, projname is editable while projcode, listed in
                // fixedKeys, is shown read-only. In Viewing no field is editable.
                bool editable = !viewing && Array.IndexOf(fixedKeys, label.Key) < 0;
                IInput input = NewInput(label, editable);
                input.Key = label.Key;
                input.Name = label.Key;
                input.Label = label;
                input.ReadOnly = !editable;
                // Find returns null if the ParamKey input comes later in Label.xml or was skipped
                // above; Param is then set to null.
                if (!string.IsNullOrEmpty(label.ParamKey))
                {
                    IInput param = inputs.Find(a => a.Key == label.ParamKey);
                    if (input is WDropDown)
                    {
                        (input as WDropDown).Param = param;
                    }
                    else if (input is WDropLabel)
                    {
                        (input as WDropLabel).Param = param;
                    }
                }

                // 两列排列，多行文本占整行
                bool wide = label.Key == "projdesc";
                // A wide field always starts a new row. If the left column is already taken, top
                // moves down one row (34) before it is placed.
                if (wide && column == 1)
                {
                    column = 0;
                    top += 34;
                }
                System.Windows.Forms.Label caption = new System.Windows.Forms.Label();
                caption.Text = label.Title + (editable && label.AllowNull == AllowNull.否 ? " *" : "");
                caption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                // Worked layout: column 0 puts the caption at x 10 and the input at 155. Column 1
                // adds 490, giving 500 and 645. A wide input is 805 across from 155, so it runs
                // past the right column's start.
                caption.SetBounds(10 + column * 490, top, 140, 24);
                input.Left = 155 + column * 490;
                input.Top = top;
                input.Width = wide ? 805 : 320;
                if (wide)
                {
                    input.Height = 96;
                }
                tabPageInfo.Controls.Add(caption);
                tabPageInfo.Controls.Add((Control)input);

                // The as-cast gives null both for unset values and for non-string properties, and
                // either case leaves the control at its default value.
                string value = pi.GetValue(project, null) as string;
                WDateTimePicker picker = input as WDateTimePicker;
                // An optional date whose stored value is null starts unchecked, and Save turns an
                // unchecked picker back into null.
                if (picker != null && picker.ShowCheckBox)
                {
                    picker.Checked = value != null;
                }
                if (value != null)
                {
                    input.Value = value;
                }
                // While the control has focus, Info shows the label's Remark. The delegate
                // captures this iteration's label.
                input.GotFocus += delegate
                {
                    if (Info != null)
                    {
                        Info.Text = label.Remark;
                    }
                };
                inputs.Add(input);

                // Worked: a wide field advances top by 104, its height of 96 plus 8. Two normal
                // fields fill a row, and then top advances by 34, the 24-high caption plus 10.
                if (wide)
                {
                    top += 104;
                }
                else if (++column == 2)
                {
                    column = 0;
                    top += 34;
                }
            }
        }

        /// <summary>
        /// 按字段选择输入控件
        /// </summary>
        private IInput NewInput(Label label, bool editable)
        {
            // A field with dictionary entries always gets a drop control, whatever its name
            // suffix. Otherwise the suffix "amt" is tested first, then "date", then the specific
            // keys, and WTextBox is the fallback.
            bool coded = Common.DropDictionary(label.Key).Count > 0;
            if (!editable)
            {
                if (coded)
                {
                    return new WDropLabel();
                }
                WLabel wLabel = new WLabel();
                wLabel.BorderStyle = BorderStyle.FixedSingle;
                wLabel.TextAlign = label.Key == "projdesc" ? System.Drawing.ContentAlignment.TopLeft : System.Drawing.ContentAlignment.MiddleLeft;
                return wLabel;
            }
            if (coded)
            {
                WDropDown dropDown = new WDropDown();
                // DropDownList stops the user from typing values outside the dictionary entries.
                dropDown.DropDownStyle = ComboBoxStyle.DropDownList;
                return dropDown;
            }
            if (label.Key.EndsWith("amt"))
            {
                return new WNumericUpDown();
            }
            if (label.Key.EndsWith("date"))
            {
                WDateTimePicker picker = new WDateTimePicker();
                picker.Format = DateTimePickerFormat.Short;
                // 可为空的日期带复选框，未勾选时不保存
                picker.ShowCheckBox = label.AllowNull == AllowNull.是;
                return picker;
            }
            if (label.Key == "projdesc")
            {
                return new WRichTextBox();
            }
            if (label.Key == "startyear" || label.Key == "endyear")
            {
                WMaskedTextBox masked = new WMaskedTextBox();
                // The mask takes four digits, a dash and two digits.
                masked.Mask = "0000-00";
                return masked;
            }
            return new WTextBox();
        }

        /// <summary>
        /// 资金使用情况表格
        /// </summary>
        private void BindFunds()
        {
            bool viewing = CurrentViewModel == ViewModel.Viewing;
            // One column per public UseFunds property, named after it. Loading and ReadFunds look
            // properties up by ColumnName, so the two sets of names must stay equal.
            foreach (PropertyInfo pi in typeof(UseFunds).GetProperties())
            {
                DataGridViewColumn col;
                if (pi.Name.EndsWith("amt"))
                {
                    col = new DataGridViewNumTextBoxColumn();
                }
                else
                {
                    col = new DataGridViewTextBoxColumn();
                }
                col.Name = pi.Name;
                col.DataPropertyName = pi.Name;
                gridFunds.Columns.Add(col);
            }
            tableFunds = gridFunds.GetSourceTable();
            foreach (UseFunds u in data.UseFunds)
            {
                DataRow row = tableFunds.NewRow();
                foreach (DataColumn c in tableFunds.Columns)
                {
                    object value = typeof(UseFunds).GetProperty(c.ColumnName).GetValue(u, null);
                    // A DataRow cell holds DBNull.Value rather than null for a missing value.
                    row[c] = value == null ? DBNull.Value : value;
                }
                tableFunds.Rows.Add(row);
            }
            // Viewing turns off editing, adding and deleting together.
            gridFunds.ReadOnly = viewing;
            gridFunds.AllowUserToAddRows = !viewing;
            gridFunds.AllowUserToDeleteRows = !viewing;
            gridFunds.SetSource(tableFunds);
            ((BindingSource)gridFunds.DataSource).AllowNew = !viewing;
        }

        /// <summary>
        /// 附件表格
        /// </summary>
        private void BindAttachments()
        {
            bool viewing = CurrentViewModel == ViewModel.Viewing;
            gridAttachment.ReadOnly = viewing;
            // The grid's blank new-row line is always off, in every mode.
            gridAttachment.AllowUserToAddRows = false;
            gridAttachment.AllowUserToDeleteRows = !viewing;
            gridAttachment.SetSource(data.AttachmentInfo);
            // 附件只能用“添加附件”加入
            ((BindingSource)gridAttachment.DataSource).AllowNew = false;
            buttonAddAttachment.Enabled = !viewing;
            // The add button sits in the grid's navigator bar next to its standard items.
            gridAttachment.BindingNavigator.Items.Add(buttonAddAttachment);
        }

        /// <summary>
        /// 从表格取回资金使用情况
        /// </summary>
        private void ReadFunds()
        {
            // Pending cell edits in both grids are committed first so a value still being typed is
            // included. Save calls only this method before Create, so the attachment grid is
            // committed here too.
            gridFunds.EndEdit();
            gridFunds.EndEditSource();
            gridAttachment.EndEdit();
            gridAttachment.EndEditSource();
            data.UseFunds = new List<UseFunds>();
            foreach (DataRow row in tableFunds.Rows)
            {
                // 跳过表格新行留下的空行
                if (Array.TrueForAll(row.ItemArray, v => v == DBNull.Value))
                {
                    continue;
                }
                object u = new UseFunds();
                foreach (DataColumn c in tableFunds.Columns)
                {
                    // Every value is stored in its string form, so SetValue needs each UseFunds
                    // property to accept a string.
                    object value = row[c] == DBNull.Value ? null : row[c].ToString();
                    typeof(UseFunds).GetProperty(c.ColumnName).SetValue(u, value, null);
                }
                data.UseFunds.Add((UseFunds)u);
            }
        }

        /// <summary>
        /// 按CountInfo给新项目编号
        /// </summary>
        private void NewCode()
        {
            // The config file is read fresh and written back before projcode is set.
            string configName = FormWorkSpace.configFileName();
            UserConfig config = (UserConfig)Common.UserDataDeserializeByPath(configName, typeof(UserConfig));
            if (config.CountInfo == null)
            {
                config.CountInfo = new List<KV>();
            }
            // The counter key joins type and year, so a type T and a year Y share one counter
            // under the key "TY".
            string countKey = CurrentType + project.projyear;
            KV count = config.CountInfo.Find(k => k.Key == countKey);
            if (count == null)
            {
                count = new KV();
                count.Key = countKey;
                count.Value = "0";
                config.CountInfo.Add(count);
            }
            // Worked: a new key starts at "0" and becomes "1", giving projyear + "0001"; "41"
            // becomes projyear + "0042". Past 9999 the padding adds nothing and the code grows
            // longer.
            count.Value = (int.Parse(count.Value) + 1).ToString();
            Common.UserDataSerialize(config, configName);
            project.projcode = project.projyear + count.Value.PadLeft(4, '0');
        }

        /// <summary>
        /// 保存当前项目
        /// </summary>
        /// <returns>是否保存成功</returns>
        public bool Save()
        {
            // In Viewing mode Save writes nothing.
            if (CurrentViewModel == ViewModel.Viewing)
            {
                Info.Text = "查看模式下不能保存。";
                return false;
            }
            // Checking stops at the first failing input, which gets focus and has its Title shown
            // in Info.
            foreach (IInput input in inputs)
            {
                if (!input.Check())
                {
                    input.Focus();
                    Info.Text = "“" + input.Label.Title + "”不能为空。";
                    return false;
                }
            }
            // Entries with the current project's projcode are excluded, so a project being
            // modified does not clash with its own name.
            IInput inputName = inputs.Find(a => a.Key == "projname");
            if (inputName != null && ProjectList != null)
            {
                string name = inputName.Value.ToString();
                if (ProjectList.Exists(p => p.projname == name && p.projcode != project.projcode))
                {
                    inputName.Focus();
                    Info.Text = "已有名为“" + name + "”的项目，请更换项目名称。";
                    return false;
                }
            }
            foreach (IInput input in inputs)
            {
                // Read-only inputs, which include the fixedKeys, are skipped. Program-set fields
                // like projyear therefore keep the values they got in Init or NewCode.
                if (input.ReadOnly)
                {
                    continue;
                }
                WDateTimePicker picker = input as WDateTimePicker;
                // An unchecked optional date is stored as null rather than the date the picker
                // shows.
                if (picker != null && picker.ShowCheckBox && !picker.Checked)
                {
                    typeof(ProjectInfo).GetProperty(input.Key).SetValue(project, null, null);
                    continue;
                }
                Common.SetValue(input, ref project);
            }
            // Funds are read before numbering and writing, so data is complete when Create
            // serializes it.
            ReadFunds();
            // Only new projects get a code. Modifying keeps projcode, so Create overwrites the
            // same files and list entry.
            if (CurrentViewModel == ViewModel.Creating)
            {
                NewCode();
            }
            Create();
            return true;
        }

        /// <summary>
        /// 将当前项目写入项目文件、数据文件和项目清单
        /// </summary>
        public void Create()
        {
            string fileName = FormWorkSpace.projFileName(project.projyear, project.projcode, CurrentType);
            // Only the project file's directory is created here before both files are written.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            Common.UserDataSerialize(project, fileName);
            Common.UserDataSerialize(data, FormWorkSpace.projDataName(project.projyear, project.projcode, CurrentType));

            // The type's list file is read if it exists, the entry is appended or replaced, and
            // the whole list is written back.
            string listFileName = FormWorkSpace.listProjName(CurrentType);
            List<ProjectInfo> list = new List<ProjectInfo>();
            if (File.Exists(listFileName))
            {
                list = (List<ProjectInfo>)Common.UserDataDeserializeByPath(listFileName, list.GetType());
            }
            // An entry matches only when both year and code are equal.
            int index = list.FindIndex(p => p.projyear == project.projyear && p.projcode == project.projcode);
            if (index < 0)
            {
                list.Add(project);
            }
            else
            {
                list[index] = project;
            }
            Common.UserDataSerialize(list, listFileName);
        }

        #endregion

        #region Events

        /// <summary>
        /// 添加附件：复制到数据目录下，fileurl为数据目录名加相对路径
        /// </summary>
        private void buttonAddAttachment_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "添加附件";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                AttachmentBase a = new AttachmentBase();
                // Worked: picking report.docx gives fileurl
                // datapath\Attachment\{guid}\report.docx, relative to StartupPath. The
                // per-attachment guid folder keeps two files with the same name apart.
                a.guid = Guid.NewGuid();
                a.filename = Path.GetFileName(dialog.FileName);
                a.fileurl = FormWorkSpace.datapath + @"\Attachment\" + a.guid + @"\" + a.filename;
                string fullName = Application.StartupPath + @"\" + a.fileurl;
                Directory.CreateDirectory(Path.GetDirectoryName(fullName));
                // The row is added only after the copy has returned.
                File.Copy(dialog.FileName, fullName);
                ((BindingSource)gridAttachment.DataSource).Add(a);
            }
        }

        /// <summary>
        /// 金额列只接受数字
        /// </summary>
        private void gridFunds_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only amount columns are checked. Empty text passes, so a cell can be cleared, and
            // Cancel keeps the user in a cell holding a non-number.
            if (!(gridFunds.Columns[e.ColumnIndex] is DataGridViewNumTextBoxColumn))
            {
                return;
            }
            string text = Convert.ToString(e.FormattedValue);
            decimal amount;
            if (text != "" && !decimal.TryParse(text, out amount))
            {
                Info.Text = "金额必须是数字。";
                e.Cancel = true;
            }
        }

        #endregion

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageInfo = new System.Windows.Forms.TabPage();
            this.tabPageFunds = new System.Windows.Forms.TabPage();
            this.tabPageAttachment = new System.Windows.Forms.TabPage();
            this.gridFunds = new WorkPlatform.Controls.WGridView();
            this.gridAttachment = new WorkPlatform.Controls.WGridView();
            this.buttonAddAttachment = new System.Windows.Forms.ToolStripButton();
            DataGridViewTextBoxColumn columnFileName = new DataGridViewTextBoxColumn();
            DataGridViewTextBoxColumn columnFileDesc = new DataGridViewTextBoxColumn();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageInfo);
            this.tabControl.Controls.Add(this.tabPageFunds);
            this.tabControl.Controls.Add(this.tabPageAttachment);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.TabIndex = 0;
            // 
            // tabPageInfo
            // 
            this.tabPageInfo.AutoScroll = true;
            this.tabPageInfo.Name = "tabPageInfo";
            this.tabPageInfo.Text = "项目信息";
            this.tabPageInfo.UseVisualStyleBackColor = true;
            // 
            // tabPageFunds
            // 
            this.tabPageFunds.Controls.Add(this.gridFunds);
            this.tabPageFunds.Name = "tabPageFunds";
            this.tabPageFunds.Text = "资金使用情况";
            this.tabPageFunds.UseVisualStyleBackColor = true;
            // 
            // tabPageAttachment
            // 
            this.tabPageAttachment.Controls.Add(this.gridAttachment);
            this.tabPageAttachment.Name = "tabPageAttachment";
            this.tabPageAttachment.Text = "附件";
            this.tabPageAttachment.UseVisualStyleBackColor = true;
            // 
            // gridFunds
            // 
            this.gridFunds.AutoGenerateColumns = false;
            this.gridFunds.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridFunds.Name = "gridFunds";
            this.gridFunds.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.gridFunds_CellValidating);
            // 
            // gridAttachment
            // 
            columnFileName.Name = "filename";
            columnFileName.DataPropertyName = "filename";
            columnFileName.ReadOnly = true;
            columnFileName.Width = 300;
            columnFileDesc.Name = "filedesc";
            columnFileDesc.DataPropertyName = "filedesc";
            columnFileDesc.Width = 500;
            this.gridAttachment.AutoGenerateColumns = false;
            this.gridAttachment.Columns.Add(columnFileName);
            this.gridAttachment.Columns.Add(columnFileDesc);
            this.gridAttachment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAttachment.Name = "gridAttachment";
            // 
            // buttonAddAttachment
            // 
            this.buttonAddAttachment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonAddAttachment.Name = "buttonAddAttachment";
            this.buttonAddAttachment.Text = "添加附件";
            this.buttonAddAttachment.Click += new System.EventHandler(this.buttonAddAttachment_Click);
            // 
            // ViewEdit
            // 
            this.Controls.Add(this.tabControl);
            this.Name = "ViewEdit";
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
