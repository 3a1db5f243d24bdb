/*
 * Builds the hand-in package for one year. Start records the target folder and project type, sizes
 * the progress bar and runs the worker on the project list while a modal progress dialog is shown.
 * The worker reads each project's full record and data file from disk, splits out the adjustment
 * details, rewrites attachment paths relative to the data folder and collects the files to pack.
 * It then writes one combined ProjectData.Xml, zips it with the attachments into the chosen folder
 * and deletes it. The completed handler shows the resulting message, success or error, and closes
 * the dialog. The structs at the end shape the combined XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

namespace WorkPlatform
{
    /// <summary>
    /// 压缩导出窗口类
    /// </summary>
    public class FormExport : Form
    {
        #region Members


        /*********导出窗口变量************/
        string savePath;    //最终压缩包的导出路径
        /// <summary>
        /// Chooses the zip name template from the ExportName dictionary and the file names the
        /// project data is read from. It is also written as the Type attribute of the package root.
        /// </summary>
        string projectType; //导出项目类型

        private IContainer components;
        private ProgressBar progressBar1;
        private BackgroundWorker backgroundWorker1;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormExport()
        {
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// 开始压缩数据
        /// </summary>
        /// <param name="savePath">导出路径</param>
        /// <param name="projects">待导出的项目数组</param>
        /// <param name="window">要挂接的窗口</param>
        public void Start(string savePath, List<ProjectInfo> projects, string projectType, IWin32Window window)
        {
            // Both fields are set before the worker starts, because DoWork reads them on the
            // background thread.
            this.projectType = projectType;

            this.savePath = savePath + @"\";
            //设置进度条最大值
            this.progressBar1.Minimum = 1;
            // Progress is reported as i+1, so values run from 1 to the project count and stay
            // inside this range.
            this.progressBar1.Maximum = projects.Count;

            Application.DoEvents();
            //开启线程提高进度条刷新效果
            backgroundWorker1.RunWorkerAsync(projects);
            // ShowDialog blocks here until the completed handler sets DialogResult, so Start
            // returns only after the export has finished or failed.
            this.ShowDialog(window);
        }

        #endregion

        #region Events

        /// <summary>
        /// 线程事件，主要功能压缩数据
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            //根据急处理单渠道类型获取，该渠道处理后的压缩包路径
            List<DictionaryItem> exports = Common.DropDictionary("ExportName");
            // The entry whose key equals the project type supplies Title, a format string that
            // receives the year as {0} and indyalias as {1}.
            DictionaryItem export = exports.Find(f => f.Key == projectType);

            List<ProjectInfo> projects = e.Argument as List<ProjectInfo>;
            // The first project supplies the year and alias for the zip name, and serves as the
            // starting point for the year check in the loop.
            ProjectInfo project = projects[0];
            string zipFileName = string.Format(export.Title, project.projyear, project.indyalias);

            //构造导出对象
            ExportProject allProjects = new ExportProject();
            allProjects.Type = projectType;
            allProjects.List = new List<ExportProjectItem>();
            ExportAttachmentInfo allAttachments = new ExportAttachmentInfo();
            allAttachments.Attachment = new List<AttachmentBase>();

            //需要压缩的文件路径,需要系列化
            string parentPath = Application.StartupPath 
                                 + @"\" + FormWorkSpace.datapath + @"\";
            //要序列化的路径
            parentPath = Path.GetFullPath(parentPath);
            
            // The combined XML is written into the data folder and added first to the pack list.
            // It is written only after the loop has filled it in.
            string projDataPath = parentPath + "ProjectData.Xml";
            //压缩列表
            List<string> CompressFileList = new List<string>();
            projDataPath = Path.GetFullPath(projDataPath);
            CompressFileList.Add(projDataPath);

            // Progress is reported before the year check, so a rejected list stops with the bar
            // partly filled.
            for (int i = 0; i < projects.Count; i++)
            {
                //报告进度
                backgroundWorker1.ReportProgress(i+1);

                //先检查项目年度是否一致
                if (project.projyear != projects[i].projyear)
                {
                    // The method returns before anything is written or zipped, and the completed
                    // handler shows this text.
                    e.Result = "不同年份的项目不允许一次性导出";
                    return;
                }

                // project now holds the list entry. The record read from disk then replaces it, so
                // the next pass compares against the year in this project's file. When that year
                // differs from the previous one, the export stops.
                project = projects[i];

                //读取每个项目元数据
                XmlSerializer xmlForRead = new XmlSerializer(typeof(ProjectInfo));
                // The list entry only supplies year, code and type. The full record, including
                // description and adjustment fields, comes from the project's own file.
                using (StreamReader reader = new StreamReader(FormWorkSpace.projFileName(project.projyear,project.projcode,projectType)))
                    project = (ProjectInfo)xmlForRead.Deserialize(reader);

                ExportProjectItem exportProject = new ExportProjectItem();

                //调整信息处理
                AdjustInfo aj = new AdjustInfo();
                // When adjustdate is set, the adjustment details are copied into aj with the date
                // reformatted to yyyy-MM-dd. The originals are then nulled so they are left out of
                // the ProjectInfo element. When adjustdate is null, aj keeps all its fields null.
                if (project.adjustdate != null)
                {
                    DateTime ajdt = Convert.ToDateTime(project.adjustdate);

                    aj.adjustdate = ajdt.ToString("yyyy-MM-dd");
                    aj.adjusttype = project.adjusttype;
                    aj.appropin = project.appropin;
                    //清除项目信息中的调整信息
                    project.adjusttype = null;
                    project.appropin = null;
                    project.adjustdate = null;
                }

                //处理时间信息
                project.decldate = Convert.ToDateTime(project.decldate).ToString("yyyy-MM-dd");
                
                //以导出项目对象，导出信息分开写便于之后更改
                exportProject.ProjectInfo = project;
                exportProject.AdjustInfo = aj;

                //从文件中读取项目的年度使用和附件信息
                string dataFileName = FormWorkSpace.projDataName(project.projyear
                                                                 ,project.projcode,projectType);
                // The data file holds the project's fund use rows and its attachment list. Both
                // are taken over as they are.
                Data m_Data = (Data)Common.UserDataDeserializeByPath(dataFileName,typeof(Data));

                exportProject.UseFundsInfo = new ExportUseFundsInfo(){UseFunds = m_Data.UseFunds};

                //导出项目附件信息
                ExportAttachmentInfo projectAttachments = new ExportAttachmentInfo();
                projectAttachments.Attachment = m_Data.AttachmentInfo;
                exportProject.AttachmentInfo = projectAttachments;

                foreach (AttachmentBase a in projectAttachments.Attachment)
                {
                    // The first nine characters of fileurl are cut off. The rest is treated as a
                    // path relative to the data folder, both for locating the file and as the
                    // stored fileurl.
                    string objFullName = a.fileurl.Substring(9);
                    // A null description becomes empty text, so the attribute is written rather
                    // than omitted.
                    if (a.filedesc == null)
                    {
                        a.filedesc = "";
                    }

                    string filePathName = parentPath + objFullName;
                    filePathName = Path.GetFullPath(filePathName);
                    // Two projects that reference the same file add it to the zip only once.
                    if (!CompressFileList.Contains(filePathName))
                    {
                        CompressFileList.Add(filePathName);
                    }
                    // The attachment object is changed in place, so the project's own list and the
                    // package-wide list both carry the shortened path.
                    a.fileurl = objFullName;
                    //导出信息也要去除重复,附件信息内去重
                    if (allAttachments.Attachment.Find(ai => { return ai.fileurl == objFullName; }) == null)
                    {
                        allAttachments.Attachment.Add(a);
                    }
                }

                allProjects.List.Add(exportProject);
            }

            //把新对象序列化到XML
            allProjects.AttachmentInfo = allAttachments;
            // This fills the file already queued first in CompressFileList, so it is packed with
            // the attachments.
            Common.UserDataSerialize(allProjects, projDataPath);


            //生成工程导出压缩包
            string saveFileName = savePath + zipFileName + ".Zip";

            try
            {
                //获取压缩文件基目录,由于SharpZip压缩后会直接带上文件名到
                //压缩包，就采取取出基目录的办法
                int index = parentPath.Length;
                // Passing the folder length lets entries be stored by their path relative to the
                // data folder. For example, parentPath plus "a\b.doc" is stored as "a\b.doc".
                Zip.DoZip(CompressFileList.ToArray(), index, saveFileName, 6, 10);
            }
            catch (Exception ex)
            {
                // On a zip failure the exception text becomes the result. ProjectData.Xml is left
                // on disk because the delete below is skipped.
                e.Result = ex.Message;
                return;
            }
            //删掉该临时文件项目结构数据文件，而不是移动到归档里面
            File.Delete(projDataPath);

            // Every path through DoWork that returns sets Result, so a normal completion always
            // produces a message.
            e.Result = "成功导出到文件" + saveFileName;
        }

        /// <summary>
        /// 线程事件，主要功能压缩数据结束后
        /// 主要是对结果进行展现
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After the message, OK closes the modal dialog opened in Start, which lets Start
            // return. An error the worker did not catch is shown the same way.
            object result = e.Error != null ? e.Error.Message : e.Result;
            if (result != null)
            {
                MessageBox.Show(this, result as string, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, so the progress bar can be updated here directly.
            this.progressBar1.Value = e.ProgressPercentage;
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
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(24, 51);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(479, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // FormExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 138);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormExport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "正在导出...";
            this.ResumeLayout(false);
        }
    }

    #region 导出信息结构
    /// <summary>
    /// 导出对象项目对象
    /// </summary>
    [XmlRoot("Project")]
    public struct ExportProject
    {
        /// <summary>
        /// Root of the combined XML, an element named Project. Type carries the exported project
        /// type as an attribute.
        /// </summary>
        [XmlAttribute]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Each project is written as a repeated List element directly under the root, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("List")]
        public List<ExportProjectItem> List
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the package-wide attachment list, deduplicated by relative path across all
        /// projects.
        /// </summary>
        [XmlElement("AttachmentInfo")]
        public ExportAttachmentInfo AttachmentInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 导出项目对象
    /// </summary>
    [XmlRoot("List")]
    public struct ExportProjectItem
    {
        //序列化项目信息
        public ProjectInfo ProjectInfo
        {
            // Written as a ProjectInfo element, with the adjustment attributes already removed by
            // the export.
            get;
            set;
        }

        //序列化调整信息
        public AdjustInfo AdjustInfo
        {
            // The adjustment details split out of ProjectInfo. All of its fields are null when the
            // project had no adjustment date.
            get;
            set;
        }

        //序列化项目使用情况信息
        public ExportUseFundsInfo UseFundsInfo
        {
            // Wraps the fund use rows taken from the project's data file.
            get;
            set;
        }

        //序列化项目附件信息
        [XmlElement("AttachmentInfo")]
        public ExportAttachmentInfo AttachmentInfo
        {
            // This project's own attachment list, with paths already made relative.
            get;
            set;
        }
    }

    /// <summary>
    /// 导出附件信息
    /// </summary>
    [XmlRoot("AttachmentInfo")]
    public struct ExportAttachmentInfo
    {
        /// <summary>
        /// Each attachment becomes a repeated Attachment element inside AttachmentInfo.
        /// </summary>
        [XmlElement("Attachment")]
        public List<AttachmentBase> Attachment
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 调整信息
    /// </summary>
    [XmlRoot("Attachment")]
    public struct AdjustInfo
    {
        /// <summary>
        /// Used only as a property, so its element is named AdjustInfo; the XmlRoot name matters
        /// only when this type is the document root.
        /// </summary>
        [XmlAttribute] 
        public string adjusttype
        {
            get;
            set;
        }

        [XmlAttribute]
        public string adjustdate
        {
            get;
            set;
        }

        /// <summary>
        /// The appropin text becomes the element's content; the type and date are its attributes.
        /// </summary>
        [XmlText]
        public string appropin
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 项目使用情况信息
    /// </summary>
    [XmlRoot("UseFundsInfo")]
    public struct ExportUseFundsInfo
    {
        /// <summary>
        /// Each row becomes a repeated UseFunds element inside UseFundsInfo.
        /// </summary>
        [XmlElement("UseFunds")]
        public List<UseFunds> UseFunds
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 项目使用情况信息详细
    /// </summary>
    [XmlRoot("UseFunds")]
    public struct UseFunds
    {
        /// <summary>
        /// All amounts are kept as string attributes, so rows are copied into the package exactly
        /// as they were read.
        /// </summary>
        [XmlAttribute]
        public String capitaluse //用途资金
        {
            get;
            set;
        }

        [XmlAttribute]
        public String industry //使用部分
        {
            get;
            set;
        }

        [XmlAttribute]
        public String projtotamt //项目总金额
        {
            get;
            set;
        }

        [XmlAttribute]
        public String budttotamt //预算总金额
        {
            get;
            set;
        }

        [XmlAttribute]
        public String fithaftotamt //区县总金额
        {
            get;
            set;
        }

        [XmlAttribute]
        public String budtacceamt //单位积累总金额
        {
            get;
            set;
        }

        [XmlAttribute]
        public String tyeararraamt //以前该类资金总金额
        {
            get;
            set;
        }

        [XmlAttribute]
        public String tyearbudtamt //当年该类资金总金额
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 项目附属资料信息，包含项目使用情况和附件信息
    /// </summary>
    [XmlRoot("Project")]
    public class Data
    {
        //usefunds部分
        [XmlElement("UseFunds")]
        public List<UseFunds> UseFunds
        {
            // Read from each project's data file, a Project root with repeated UseFunds and
            // AttachmentInfo elements directly beneath it. Both lists go into the export
            // unchanged, apart from the attachment path and description edits.
            get;
            set;
        }

        //附件部分
        [XmlElement("AttachmentInfo")]
        public List<AttachmentBase> AttachmentInfo
        {
            get;
            set;
        }
    }
    #endregion
}
