/*
 * Hosts a ViewEdit control in a fixed dialog with Save and Close buttons and passes calls through
 * to it. The caller sets CurrentType and Company first, then calls InitForm, which hands those
 * values and the view mode to the view before it loads the project. After the dialog closes,
 * CurrentProject reads the edited result back from the view. Save closes the dialog only when the
 * view reports success.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 全局编辑窗口，含模态或非模态，用以各种增删查改
    /// </summary>
    public class FormEdit : Form
    {
        private IContainer components;

        private System.Windows.Forms.Panel panelOpt;
        private View.ViewEdit viewEdit;

        private Button buttonClose;
        private Button buttonSave;

        private System.Windows.Forms.Label labelInfo;
        private PictureBox pictureBoxInfo;

        /// <summary>
        /// 页面当前显示数据类别
        /// </summary>
        public string CurrentType
        {
            get;
            set;
        }

        private System.Windows.Forms.Panel panelView;

        /// <summary>
        /// 公司相关数据
        /// </summary>
        public Company Company
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormEdit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 对查看对话框进行初始化
        /// </summary>
        /// <param name="pInfo">父项目对象</param>
        /// <param name="model">查看模式，创建、查看、修改</param>
        /// <param name="projectList">项目清单，用于重名判断</param>
        public void InitForm(ProjectInfo pInfo, View.ViewEdit.ViewModel model, List<ProjectInfo> projectList)
        {
            // Mode, type and company are handed to the view before Init runs, so they are already
            // in place when it loads pInfo.
            viewEdit.CurrentViewModel = model;
            viewEdit.CurrentType = this.CurrentType;
            viewEdit.Company = this.Company;

            viewEdit.Init(pInfo);
            // The project list is attached after Init; per the parameter's description, the view
            // uses it to detect duplicate names.
            viewEdit.ProjectList = projectList;

            // Focus starts on the info label, so no input field is focused when the dialog opens.
            this.ActiveControl = this.labelInfo;
        }

        /// <summary>
        /// 获取当前的项目对象
        /// </summary>
        public ProjectInfo CurrentProject
        {
            get
            {
                return viewEdit.CurrentProject;
            }
        }

        /// <summary>
        /// 将当前项目序列化到XML文件
        /// </summary>
        public void Create()
        {
            // Passes straight to the view; whatever it does with the current project happens
            // there.
            viewEdit.Create();
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // When Save returns false the dialog stays open with no message from this form. Only a
            // true result shows the notice and sets OK, which closes a modal dialog.
            if (viewEdit.Save())
            {
                MessageBox.Show(this, "保存成功.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                //关闭对话框
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Callers see No, not Cancel, when the user leaves without saving.
            this.DialogResult = DialogResult.No;
        }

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
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEdit));
            this.panelOpt = new System.Windows.Forms.Panel();
            this.pictureBoxInfo = new System.Windows.Forms.PictureBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.panelView = new System.Windows.Forms.Panel();
            this.viewEdit = new WorkPlatform.View.ViewEdit();
            this.panelOpt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfo)).BeginInit();
            this.panelView.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOpt
            // 
            this.panelOpt.AutoScroll = true;
            this.panelOpt.Controls.Add(this.pictureBoxInfo);
            this.panelOpt.Controls.Add(this.labelInfo);
            this.panelOpt.Controls.Add(this.buttonClose);
            this.panelOpt.Controls.Add(this.buttonSave);
            this.panelOpt.Dock = DockStyle.Top;
            this.panelOpt.Location = new Point(0, 0);
            this.panelOpt.Margin = new Padding(4, 3, 4, 3);
            this.panelOpt.Name = "panelOpt";
            this.panelOpt.Size = new Size(1014, 51);
            this.panelOpt.TabIndex = 0;
            // 
            // pictureBoxInfo
            // 
            this.pictureBoxInfo.Image = global::WorkPlatform.Properties.Resources.灯泡;
            this.pictureBoxInfo.Location = new Point(236, 3);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new Size(27, 26);
            this.pictureBoxInfo.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBoxInfo.TabIndex = 6;
            this.pictureBoxInfo.TabStop = false;
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.labelInfo.BackColor = System.Drawing.Color.Transparent;
            this.labelInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelInfo.Location = new Point(264, 0);
            this.labelInfo.Margin = new Padding(4, 0, 4, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(750, 49);
            this.labelInfo.TabIndex = 1;
            this.labelInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonClose
            // 
            this.buttonClose.Image = global::WorkPlatform.Properties.Resources.关闭1;
            this.buttonClose.ImageAlign = ContentAlignment.MiddleLeft;
            this.buttonClose.Location = new Point(113, 8);
            this.buttonClose.Margin = new Padding(4, 3, 4, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(100, 38);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "    关 闭";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Image = global::WorkPlatform.Properties.Resources.pixelicious_1261;
            this.buttonSave.ImageAlign = ContentAlignment.MiddleLeft;
            this.buttonSave.Location = new Point(7, 8);
            this.buttonSave.Margin = new Padding(4, 3, 4, 3);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(100, 38);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "    保 存";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // panelView
            // 
            this.panelView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelView.Controls.Add(this.viewEdit);
            this.panelView.Dock = DockStyle.Fill;
            this.panelView.Location = new Point(0, 51);
            this.panelView.Name = "panelView";
            this.panelView.Size = new Size(1014, 645);
            this.panelView.TabIndex = 6;
            // 
            // viewEdit
            // 
            this.viewEdit.CurrentType = null;
            this.viewEdit.CurrentViewModel = WorkPlatform.View.ViewEdit.ViewModel.Creating;
            this.viewEdit.Dock = DockStyle.Fill;
            this.viewEdit.Font = new Font("Verdana", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.viewEdit.Info = this.labelInfo;
            this.viewEdit.InfoBox = this.pictureBoxInfo;
            this.viewEdit.Location = new Point(0, 0);
            this.viewEdit.Margin = new Padding(6, 3, 6, 3);
            this.viewEdit.Name = "viewEdit";
            this.viewEdit.Padding = new Padding(0, 0, 0, 3);
            this.viewEdit.Size = new Size(1010, 641);
            this.viewEdit.TabIndex = 5;
            // 
            // FormEdit
            // 
            this.AutoScaleDimensions = new SizeF(8F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1014, 696);
            this.Controls.Add(this.panelView);
            this.Controls.Add(this.panelOpt);
            this.Font = new Font("Verdana", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEdit";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FormEdit";
            this.panelOpt.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfo)).EndInit();
            this.panelView.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
