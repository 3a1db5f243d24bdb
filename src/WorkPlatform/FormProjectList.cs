/*
 * The project chooser: a FormProject that lists the projects of one type for its Year
 * (ReadProjectList) and reports the selected one through CurrentProject and ProjectType, so the
 * base OK button closes the dialog only once a project is selected.
 */
using System;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 选择某类型、某年度的项目
    /// </summary>
    public class FormProjectList : FormProject
    {
        private ListView listViewProject;
        private string projectType;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">项目类型</param>
        public FormProjectList(string type)
        {
            this.projectType = type;
            this.InitializeComponent();
        }

        /// <summary>
        /// 加载项目清单
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (ProjectInfo p in ReadProjectList(projectType))
            {
                ListViewItem item = new ListViewItem(new string[] { p.projcode, p.projname, p.projtotamt, p.projadmin });
                item.Tag = p;
                listViewProject.Items.Add(item);
            }
        }

        /// <summary>
        /// 当前选中的项目
        /// </summary>
        public override ProjectInfo CurrentProject
        {
            get
            {
                if (listViewProject.SelectedItems.Count == 0)
                {
                    return null;
                }
                return listViewProject.SelectedItems[0].Tag as ProjectInfo;
            }
        }

        /// <summary>
        /// 当前项目类型
        /// </summary>
        public override string ProjectType
        {
            get
            {
                return projectType;
            }
        }

        /// <summary>
        /// 列标题取自Label.xml
        /// </summary>
        private static string Title(string key)
        {
            return Common.SystemLabel.Find(a => a.Key == key).Title;
        }

        /// <summary>
        /// 初始化窗口控件
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewProject = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // listViewProject
            // 
            this.listViewProject.Columns.Add(Title("projcode"), 120);
            this.listViewProject.Columns.Add(Title("projname"), 400);
            this.listViewProject.Columns.Add(Title("projtotamt"), 160);
            this.listViewProject.Columns.Add(Title("projadmin"), 160);
            this.listViewProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewProject.FullRowSelect = true;
            this.listViewProject.HideSelection = false;
            this.listViewProject.MultiSelect = false;
            this.listViewProject.Name = "listViewProject";
            this.listViewProject.TabIndex = 0;
            this.listViewProject.View = System.Windows.Forms.View.Details;
            // 
            // FormProjectList
            // 
            this.Controls.Add(this.listViewProject);
            this.listViewProject.BringToFront();
            this.Name = "FormProjectList";
            this.ResumeLayout(false);
        }
    }
}
