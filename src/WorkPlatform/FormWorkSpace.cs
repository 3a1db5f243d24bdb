/*
 * The main window. Check() loads the UserConfig that FormWelcome saved at first start and shows its
 * company. The user picks a project type (the keys of Enum\ExportName.xml) and a year, then creates,
 * views, modifies or exports projects of that type and year. The static helpers name the files
 * under <StartupPath>\UserData: the UserConfig, one project list per type (all years), and one
 * project file and one data file per project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public class FormWorkSpace : Form
    {
        /// <summary>
        /// 用户数据目录，相对于程序目录
        /// </summary>
        public static string datapath = "UserData";

        private IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton buttonNew;
        private ToolStripButton buttonView;
        private ToolStripButton buttonModify;
        private ToolStripButton buttonExport;
        private System.Windows.Forms.Panel panelChoose;
        private System.Windows.Forms.Label labelCompany;
        private System.Windows.Forms.Label labelType;
        /// <summary>
        /// Holds the ExportName keys; its selection is CurrentType.
        /// </summary>
        private ComboBox comboBoxType;
        private System.Windows.Forms.Label labelYear;
        /// <summary>
        /// Limited to 2000–2100 in InitializeComponent; its value is Year.
        /// </summary>
        private NumericUpDown numericYear;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormWorkSpace()
        {
            this.InitializeComponent();
            // The project types are the keys of the ExportName dictionary; the first one is
            // preselected so that CurrentType has a value whenever any exist.
            foreach (DictionaryItem item in Common.DropDictionary("ExportName"))
            {
                comboBoxType.Items.Add(item.Key);
            }
            if (comboBoxType.Items.Count > 0)
            {
                comboBoxType.SelectedIndex = 0;
            }
            // This runs after InitializeComponent has set the 2000–2100 range; NumericUpDown
            // throws for a value outside it.
            numericYear.Value = DateTime.Now.Year;
        }

        #region Properties

        /// <summary>
        /// 公司相关数据
        /// </summary>
        public Company Company
        {
            // Set by Check from the saved UserConfig; it stays null until then and is passed to
            // FormEdit as it is.
            get;
            set;
        }

        /// <summary>
        /// 当前项目类型
        /// </summary>
        public string CurrentType
        {
            get
            {
                // Null when the list is empty or nothing is selected.
                return comboBoxType.SelectedItem as string;
            }
        }

        /// <summary>
        /// 当前年度
        /// </summary>
        public string Year
        {
            get
            {
                // The value is a whole number, so 2024 becomes "2024", which is the form compared
                // with projyear and used as the year folder name.
                return numericYear.Value.ToString();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 用户配置文件
        /// </summary>
        public static string configFileName()
        {
            // Yields <StartupPath>\UserData\UserConfig.xml, the file FormWelcome writes and Check
            // reads.
            return Application.StartupPath + @"\" + datapath + @"\UserConfig.xml";
        }

        /// <summary>
        /// 某类项目的项目清单文件，含各年度
        /// </summary>
        public static string listProjName(string type)
        {
            // One list per type covers all years; ReadProjectList filters it by projyear
            // afterwards.
            return Application.StartupPath + @"\" + datapath + @"\" + type + @"\ProjectList.xml";
        }

        /// <summary>
        /// 项目文件
        /// </summary>
        public static string projFileName(string year, string code, string type)
        {
            // Example: year 2024, code P01 and type T give <StartupPath>\UserData\T\2024\P01.xml.
            return Application.StartupPath + @"\" + datapath + @"\" + type + @"\" + year + @"\" + code + ".xml";
        }

        /// <summary>
        /// 项目数据文件，含资金使用情况和附件信息
        /// </summary>
        public static string projDataName(string year, string code, string type)
        {
            // Same folder as projFileName; for the example there it gives P01.Data.xml.
            return Application.StartupPath + @"\" + datapath + @"\" + type + @"\" + year + @"\" + code + ".Data.xml";
        }

        /// <summary>
        /// 检查是否已选定单位，并读取用户配置
        /// </summary>
        public bool Check()
        {
            // When no config has been saved yet, it returns false without touching Company or the
            // label; this is the first-start case that FormWelcome covers.
            if (!File.Exists(configFileName()))
            {
                return false;
            }
            UserConfig config = (UserConfig)Common.UserDataDeserializeByPath(configFileName(), typeof(UserConfig));
            this.Company = config.Company;
            // indyname is the same property that FormWelcome's list displays.
            labelCompany.Text = "单位：" + this.Company.indyname;
            return true;
        }

        /// <summary>
        /// 当前类型、当前年度的项目清单
        /// </summary>
        private List<ProjectInfo> ReadProjectList()
        {
            List<ProjectInfo> projectList = new List<ProjectInfo>();
            string listFileName = listProjName(CurrentType);
            // A missing list file means there are no projects yet, so an empty list is returned.
            if (File.Exists(listFileName))
            {
                // projectList.GetType() supplies List<ProjectInfo> as the type to deserialize.
                projectList = (List<ProjectInfo>)Common.UserDataDeserializeByPath(listFileName, projectList.GetType());
                // Keeps only the entries whose projyear string equals Year exactly, for example
                // "2024".
                projectList = projectList.FindAll(p => { return p.projyear == this.Year; });
            }
            return projectList;
        }

        /// <summary>
        /// 选择项目并以查看或修改模式打开
        /// </summary>
        private void OpenProject(View.ViewEdit.ViewModel model, string title)
        {
            using (FormProjectList formList = new FormProjectList(CurrentType))
            {
                // Year is set before ShowDialog so that the chooser's load lists only this year's
                // projects.
                formList.Year = this.Year;
                // Any result but OK, such as closing the chooser, opens nothing.
                if (formList.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                using (FormEdit formEdit = new FormEdit())
                {
                    formEdit.Text = title;
                    formEdit.CurrentType = formList.ProjectType;
                    formEdit.Company = this.Company;
                    // FormEdit gets the chosen project, the mode, and the list of this type's
                    // projects for this year.
                    formEdit.InitForm(formList.CurrentProject, model, ReadProjectList());
                    formEdit.ShowDialog(this);
                }
            }
        }

        #endregion

        #region Events

        private void buttonNew_Click(object sender, EventArgs e)
        {
            using (FormEdit formEdit = new FormEdit())
            {
                formEdit.Text = "新建项目";
                formEdit.CurrentType = this.CurrentType;
                formEdit.Company = this.Company;
                // A new ProjectInfo with only projyear set is the starting point for a project in
                // the selected year.
                ProjectInfo parent = new ProjectInfo();
                parent.projyear = this.Year;
                formEdit.InitForm(parent, View.ViewEdit.ViewModel.Creating, ReadProjectList());
                formEdit.ShowDialog(this);
            }
        }

        private void buttonView_Click(object sender, EventArgs e)
        {
            OpenProject(View.ViewEdit.ViewModel.Viewing, "查看项目");
        }

        private void buttonModify_Click(object sender, EventArgs e)
        {
            OpenProject(View.ViewEdit.ViewModel.Modifying, "修改项目");
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Only projects of the current type and year are exported.
            List<ProjectInfo> projects = ReadProjectList();
            // FormExport needs at least one project.
            if (projects.Count == 0)
            {
                MessageBox.Show(this, this.Year + "年度没有" + this.CurrentType + "项目。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "请选择导出目录";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                using (FormExport formExport = new FormExport())
                {
                    // Start gets the chosen folder, the projects, the type and this window.
                    formExport.Start(dialog.SelectedPath, projects, this.CurrentType, this);
                }
            }
        }

        #endregion

        /// <summary>
        /// 释放对象
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 初始化窗口控件
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.buttonNew = new System.Windows.Forms.ToolStripButton();
            this.buttonView = new System.Windows.Forms.ToolStripButton();
            this.buttonModify = new System.Windows.Forms.ToolStripButton();
            this.buttonExport = new System.Windows.Forms.ToolStripButton();
            this.panelChoose = new System.Windows.Forms.Panel();
            this.labelCompany = new System.Windows.Forms.Label();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelYear = new System.Windows.Forms.Label();
            this.numericYear = new System.Windows.Forms.NumericUpDown();
            this.toolStrip.SuspendLayout();
            this.panelChoose.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericYear)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonNew,
            this.buttonView,
            this.buttonModify,
            this.buttonExport});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(784, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // buttonNew
            // 
            this.buttonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Text = "新建项目";
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonView
            // 
            this.buttonView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonView.Name = "buttonView";
            this.buttonView.Text = "查看项目";
            this.buttonView.Click += new System.EventHandler(this.buttonView_Click);
            // 
            // buttonModify
            // 
            this.buttonModify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonModify.Name = "buttonModify";
            this.buttonModify.Text = "修改项目";
            this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Text = "导出项目";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // panelChoose
            // 
            this.panelChoose.Controls.Add(this.labelCompany);
            this.panelChoose.Controls.Add(this.labelType);
            this.panelChoose.Controls.Add(this.comboBoxType);
            this.panelChoose.Controls.Add(this.labelYear);
            this.panelChoose.Controls.Add(this.numericYear);
            this.panelChoose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelChoose.Location = new System.Drawing.Point(0, 25);
            this.panelChoose.Name = "panelChoose";
            this.panelChoose.Size = new System.Drawing.Size(784, 236);
            this.panelChoose.TabIndex = 1;
            // 
            // labelCompany
            // 
            this.labelCompany.Location = new System.Drawing.Point(24, 24);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new System.Drawing.Size(600, 23);
            this.labelCompany.TabIndex = 0;
            this.labelCompany.Text = "单位：";
            // 
            // labelType
            // 
            this.labelType.Location = new System.Drawing.Point(24, 68);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(80, 23);
            this.labelType.TabIndex = 1;
            this.labelType.Text = "项目类型：";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Location = new System.Drawing.Point(110, 65);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(200, 20);
            this.comboBoxType.TabIndex = 2;
            // 
            // labelYear
            // 
            this.labelYear.Location = new System.Drawing.Point(24, 108);
            this.labelYear.Name = "labelYear";
            this.labelYear.Size = new System.Drawing.Size(80, 23);
            this.labelYear.TabIndex = 3;
            this.labelYear.Text = "年    度：";
            // 
            // numericYear
            // 
            this.numericYear.Location = new System.Drawing.Point(110, 105);
            this.numericYear.Maximum = new decimal(new int[] {
            2100,
            0,
            0,
            0});
            this.numericYear.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numericYear.Name = "numericYear";
            this.numericYear.Size = new System.Drawing.Size(200, 21);
            this.numericYear.TabIndex = 4;
            this.numericYear.Value = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            // 
            // FormWorkSpace
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 261);
            this.Controls.Add(this.panelChoose);
            this.Controls.Add(this.toolStrip);
            this.Name = "FormWorkSpace";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "项目申报";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.panelChoose.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericYear)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
