/*
 * First-start dialog: lists the companies of SystemData\CompanyList.xml. OK saves the chosen one
 * as a new UserConfig (with an empty CountInfo) under UserData, lets the owning main window load
 * it, and returns OK. Cancel returns Cancel, and Program then ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 首次启动时选择单位
    /// </summary>
    public class FormWelcome : Form
    {
        private IContainer components;
        private System.Windows.Forms.Label labelTitle;
        private ListBox listBoxCompany;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormWelcome()
        {
            this.InitializeComponent();
            // Each company from Common.CompanyList becomes an item; DisplayMember "indyname" makes
            // the list show that property.
            foreach (Company company in Common.CompanyList())
            {
                listBoxCompany.Items.Add(company);
            }
            // Preselecting the first entry lets OK work at once; with an empty list nothing is
            // selected and OK does nothing.
            if (listBoxCompany.Items.Count > 0)
            {
                listBoxCompany.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 确定按钮：保存所选单位
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (listBoxCompany.SelectedItem == null)
            {
                return;
            }
            UserConfig config = new UserConfig();
            config.Company = (Company)listBoxCompany.SelectedItem;
            // A new config starts with an empty CountInfo list rather than null.
            config.CountInfo = new List<KV>();
            // The UserData folder must exist before UserConfig.xml is written into it;
            // CreateDirectory does nothing when the folder is already there.
            Directory.CreateDirectory(Application.StartupPath + @"\" + FormWorkSpace.datapath);
            Common.UserDataSerialize(config, FormWorkSpace.configFileName());
            // When the dialog is shown with a FormWorkSpace owner, Check reads the file just saved
            // so the main window shows the company; with no such owner the file is only saved.
            FormWorkSpace formWork = this.Owner as FormWorkSpace;
            if (formWork != null)
            {
                formWork.Check();
            }
            // Setting DialogResult closes the modal dialog and returns OK to its caller.
            this.DialogResult = DialogResult.OK;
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
            this.labelTitle = new System.Windows.Forms.Label();
            this.listBoxCompany = new System.Windows.Forms.ListBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(20, 15);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(360, 23);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "首次使用，请选择本单位：";
            // 
            // listBoxCompany
            // 
            this.listBoxCompany.DisplayMember = "indyname";
            this.listBoxCompany.Location = new System.Drawing.Point(20, 42);
            this.listBoxCompany.Name = "listBoxCompany";
            this.listBoxCompany.Size = new System.Drawing.Size(360, 160);
            this.listBoxCompany.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(200, 215);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(85, 30);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "确  定";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(295, 215);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 30);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "取  消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormWelcome
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(400, 260);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.listBoxCompany);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormWelcome";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "欢迎使用";
            this.ResumeLayout(false);
        }
    }
}
