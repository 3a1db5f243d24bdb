/*
 * Base dialog for choosing one project of a given year, with OK and Return buttons along the
 * bottom. Year must be set before the dialog is shown, because it is used for the window title and
 * to filter the project list. CurrentProject and ProjectType return null here, so subclasses
 * override them to report the selection. The OK handler keeps the dialog open until a project is
 * chosen. ReadProjectList gives subclasses the stored projects of one type for the current year.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace WorkPlatform
{
    /// <summary>
    /// 项目选择窗体，由于需要导出，所以打开已有项目和导出项目
    /// 继承本项目
    /// </summary>
    public class FormProject :Form
    {
        /// <summary>
        /// 按钮控件的容器
        /// </summary>
        IContainer components;

        #region Members

        private System.Windows.Forms.Panel panelBottom;
        /// <summary>
        /// The Return button's DialogResult is Cancel, so clicking it closes the dialog without
        /// running any handler.
        /// </summary>
        private System.Windows.Forms.Button buttonReturn;
        /// <summary>
        /// The OK button's DialogResult is OK, and its Click handler can override that.
        /// </summary>
        private System.Windows.Forms.Button buttonOk;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormProject()
        {
            this.InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// 重载Load事件，给标题赋予年度
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            //调用基类方法
            base.OnLoad(e);
            //获取年度信息
            this.Text = "  请选择项目--" + Year + "年度";
        }

        #endregion

        #region Properties
        /// <summary>
        /// 当前年度信息
        /// </summary>
        public string Year
        {
            // Used both in the title at load time and as the filter in ReadProjectList.
            get;
            set;
        }

        /// <summary>
        /// 当前项目对象
        /// </summary>
        public virtual ProjectInfo CurrentProject
        {
            get
            {
                // The base form always returns null, so its OK button never closes the dialog; a
                // subclass must override this to allow a choice.
                return null;
            }
        }

        /// <summary>
        /// 当前项目类型
        /// </summary>
        public virtual string ProjectType
        {
            get
            {
                // Returns null in the base form; subclasses report which type of project was
                // chosen.
                return null;
            }
        }
        #endregion
        #region Events


        /// <summary>
        /// 确定按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The button has already set the form's result to OK before this handler runs. Setting
            // None cancels that close, so the dialog stays open until a project is chosen.
            if (this.CurrentProject == null)
            {
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        /// <param name="type">项目类型</param>
        /// <returns></returns>
        protected List<ProjectInfo> ReadProjectList(string type)
        {
            List<ProjectInfo> projectList = new List<ProjectInfo>();
            // A missing list file is not an error; the method returns an empty list.
            string listFileName = FormWorkSpace.listProjName(type);
            if (File.Exists(listFileName))
            {
                // The file holds projects of every year, and this call loads all of them.
                projectList = (List<ProjectInfo>)Common.UserDataDeserializeByPath(listFileName, projectList.GetType());
                // Only projects whose projyear exactly equals Year as text are kept.
                projectList = projectList.FindAll(p => { return p.projyear == this.Year; });
            }
            return projectList;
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
        /// 对项目打开窗口初始化
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonReturn = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonReturn);
            this.panelBottom.Controls.Add(this.buttonOk);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 354);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(896, 33);
            this.panelBottom.TabIndex = 1;
            // 
            // buttonReturn
            // 
            this.buttonReturn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.buttonReturn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonReturn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonReturn.Location = new System.Drawing.Point(459, 0);
            this.buttonReturn.Name = "buttonReturn";
            this.buttonReturn.Size = new System.Drawing.Size(75, 32);
            this.buttonReturn.TabIndex = 9;
            this.buttonReturn.Text = "返  回";
            this.buttonReturn.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonOk.Location = new System.Drawing.Point(363, 0);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 32);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Text = "确  定";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // FormProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(896, 387);
            this.ControlBox = false;
            this.Controls.Add(this.panelBottom);
            this.Name = "FormProject";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "请选择项目";
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
