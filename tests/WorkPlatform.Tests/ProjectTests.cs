/*
 * Drives the project screens end to end and then checks what was saved. Each test opens the main
 * window and creates or picks projects through the edit and list dialogs. It then reads back the
 * project file, the data file, the project list and the user config. Dialog handling is passed to
 * Drive as On<...> steps, listed in the order the clicks are expected to bring up those windows.
 * Numbering is per year from 0001, so the first 2024 project is 20240001, and later assertions
 * depend on that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WorkPlatform.Controls;
using Xunit;
using static WorkPlatform.Tests.App;
using static WorkPlatform.Tests.Ui;

namespace WorkPlatform.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// Selects the first row of the project list and confirms, for tests where the wanted
        /// project is the first one in the current year.
        /// </summary>
        static void ChooseFirst(FormProjectList list)
        {
            // The row must be selected before OK, because OK with nothing selected leaves the
            // dialog open, as the view test checks.
            Field<ListView>(list, "listViewProject").Items[0].Selected = true;
            Click(list, "buttonOk");
        }

        [Fact]
        public void New_project_writes_its_file_an_empty_data_file_and_its_list_entry()
        {
            // When Host.InParent reports true the test returns at once, so the checks below run
            // only in the other case.
            if (Host.InParent(this)) return;
            FormWorkSpace main = OpenMain();
            CreateProject(main, "第一中学教学楼", edit =>
            {
                // The year and the company are filled in by the program and can't be edited.
                Assert.Equal("市教育局", Input(edit, "indyname").Value);
                Assert.True(Input(edit, "projyear").ReadOnly);
                // The focused field's remark is shown as the hint.
                Input(edit, "contact").Focus();
                Assert.Equal("经办人的电话号码。", Info(edit));
                // 预算分类 offers only the classes of the chosen 预算类型 (201 belongs to type 2).
                Fill(edit, "amtclass", "201");
                // The stored 预算类型 below is 1, so class 201 of type 2 is refused and the field is
                // left empty.
                Assert.Equal("", Input(edit, "amtclass").Value);
                // 102 fits type 1. The other read-back values besides budttotamt are not set in
                // this callback.
                Fill(edit, "amtclass", "102", "budttotamt", "80");
            });

            ProjectInfo p = ReadProject("2024", "20240001");
            Assert.Equal(new[] { "2024", "20240001", "第一中学教学楼", "1", "1", "102", "2", "100", "80", "2024-03", "新建教学楼一栋" },
                new[] { p.projyear, p.projcode, p.projname, p.prosrc, p.amttype, p.amtclass, p.injtmode, p.projtotamt, p.budttotamt, p.startyear, p.projdesc });
            // The company's codes, name and alias are stored in the project file itself.
            Assert.Equal(new[] { "1001", "01", "101001", "市教育局", "JYJ" }, new[] { p.pk_industry, p.indycode, p.budtcode, p.indyname, p.indyalias });
            // The declaration date is compared after Convert.ToDateTime parsing, and a new project
            // has no adjustment date yet.
            Assert.Equal(new DateTime(2024, 5, 1), Convert.ToDateTime(p.decldate));
            Assert.Null(p.adjustdate);
            // A new project still gets a data file, but with no fund rows and no attachments.
            Data data = ReadData("2024", "20240001");
            Assert.Empty(data.UseFunds);
            Assert.Empty(data.AttachmentInfo);
            ProjectInfo entry = Assert.Single(ReadList());
            Assert.Equal("20240001 第一中学教学楼", entry.projcode + " " + entry.projname);
            // The config keeps a count per project type and year, so one 2024 project of this type
            // gives 基本建设2024=1.
            UserConfig config = (UserConfig)Common.UserDataDeserializeByPath(FormWorkSpace.configFileName(), typeof(UserConfig));
            Assert.Equal("基本建设2024=1", string.Join(";", config.CountInfo.Select(k => k.Key + "=" + k.Value)));
        }

        [Fact]
        public void Save_refuses_missing_required_fields_and_a_name_already_used_that_year()
        {
            if (Host.InParent(this)) return;
            FormWorkSpace main = OpenMain();
            CreateProject(main, "第一中学教学楼");
            // This second project reuses the first name, so after each required-field message is
            // cleared the save must still fail on the name.
            Drive(() => Click(main, "buttonNew"), On<FormEdit>(edit =>
            {
                FillRequired(edit, "第一中学教学楼");
                Fill(edit, "contact", "");
                Click(edit, "buttonSave");
                Assert.Equal("“联系方式”不能为空。", Info(edit));
                // A start of "2024" without a month is reported as empty, just like a blank value.
                Fill(edit, "contact", "13800000000", "startyear", "2024");
                Click(edit, "buttonSave");
                Assert.Equal("“项目起始年月”不能为空。", Info(edit));
                Fill(edit, "startyear", "2024-03");
                Click(edit, "buttonSave");
                // The duplicate-name check is reached only once every required field passes, and
                // the dialog stays open.
                Assert.Equal("已有名为“第一中学教学楼”的项目，请更换项目名称。", Info(edit));
                Assert.True(edit.Visible);
                Click(edit, "buttonClose");
            }));
            // The refused save wrote nothing: the list still has one entry and no file exists for
            // 20240002.
            Assert.Single(ReadList());
            Assert.False(File.Exists(FormWorkSpace.projFileName("2024", "20240002", ProjType)));

            // Another year has its own list and its own numbering.
            SetYear(main, 2025);
            CreateProject(main, "第一中学教学楼");
            // The 2025 project, despite the same name, is numbered 20250001, so numbering restarts
            // for each year.
            Assert.Equal(new[] { "20240001", "20250001" }, ReadList().Select(p => p.projcode));
        }

        [Fact]
        public void Choosing_a_project_opens_it_read_only_with_its_values()
        {
            if (Host.InParent(this)) return;
            FormWorkSpace main = OpenMain();
            CreateProject(main, "第一中学教学楼");
            CreateProject(main, "第二中学操场");
            SetYear(main, 2025);
            CreateProject(main, "第三中学食堂");
            SetYear(main, 2024);
            Drive(() => Click(main, "buttonView"),
                On<FormProjectList>(list =>
                {
                    ListView projects = Field<ListView>(list, "listViewProject");
                    // Only the current year's projects are listed, so the 2025 project is absent;
                    // SubItems[1] holds the name.
                    Assert.Equal(new[] { "第一中学教学楼", "第二中学操场" }, projects.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                    Click(list, "buttonOk");
                    Assert.True(list.Visible, "OK with no project chosen keeps the dialog open");
                    projects.Items[1].Selected = true;
                    // CurrentProject follows the selection before OK is pressed.
                    Assert.Equal("20240002", list.CurrentProject.projcode);
                    Click(list, "buttonOk");
                }),
                On<FormEdit>(edit =>
                {
                    // In view mode the fields are labels, and amtclass shows the class text 项目支出
                    // instead of the code 102.
                    Assert.Equal("第二中学操场", Assert.IsType<WLabel>(Input(edit, "projname")).Text);
                    WDropLabel amtclass = Assert.IsType<WDropLabel>(Input(edit, "amtclass"));
                    Assert.Equal("项目支出", amtclass.Text);
                    Assert.True(amtclass.ReadOnly);
                    Click(edit, "buttonSave");
                    Assert.Equal("查看模式下不能保存。", Info(edit));
                    Click(edit, "buttonClose");
                }));
        }

        [Fact]
        public void Modifying_a_project_rewrites_its_file_and_its_list_entry()
        {
            if (Host.InParent(this)) return;
            FormWorkSpace main = OpenMain();
            CreateProject(main, "第一中学教学楼");
            Drive(() => Click(main, "buttonModify"),
                On<FormProjectList>(ChooseFirst),
                On<FormEdit>(edit =>
                {
                    Assert.Equal("100", Input(edit, "projtotamt").Value);
                    Assert.Equal("102", Input(edit, "amtclass").Value);
                    // Opening 预算分类's list keeps the chosen class.
                    typeof(WDropDown).GetMethod("OnDropDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(Input(edit, "amtclass"), new object[] { EventArgs.Empty });
                    Assert.Equal("102", Input(edit, "amtclass").Value);
                    // Changes the total and fills in the adjustment fields, whose values are
                    // checked after saving.
                    Fill(edit, "projtotamt", "150", "adjusttype", "1", "adjustdate", "2024-06-01", "appropin", "财预〔2024〕12号");
                    Click(edit, "buttonSave");
                }),
                OnMessage(m => Assert.Equal("保存成功.", m)));

            ProjectInfo p = ReadProject("2024", "20240001");
            Assert.Equal(new[] { "第一中学教学楼", "150", "1", "财预〔2024〕12号" }, new[] { p.projname, p.projtotamt, p.adjusttype, p.appropin });
            Assert.Equal(new DateTime(2024, 6, 1), Convert.ToDateTime(p.adjustdate));
            ProjectInfo entry = Assert.Single(ReadList());
            // The list entry now carries the new total 150, so the list is rewritten on save as
            // well as the project file.
            Assert.Equal("20240001 150", entry.projcode + " " + entry.projtotamt);
        }

        [Fact]
        public void Fund_use_rows_and_attachments_are_kept_in_the_data_file()
        {
            if (Host.InParent(this)) return;
            // The attachment source is written next to the program, so its copy can be compared by
            // content.
            string source = Path.Combine(Application.StartupPath, "说明.txt");
            File.WriteAllText(source, "附件内容");
            FormWorkSpace main = OpenMain();
            CreateProject(main, "第一中学教学楼", edit =>
            {
                WGridView funds = Field<WGridView>(ViewOf(edit), "gridFunds");
                Assert.IsType<DataGridViewNumTextBoxColumn>(funds.Columns["projtotamt"]);
                Assert.Equal("资金用途", funds.Columns["capitaluse"].HeaderText);
                // Rows go straight into the DataTable behind the grid's BindingSource, and the
                // three values fill capitaluse, industry and projtotamt in column order.
                DataTable rows = (DataTable)((BindingSource)funds.DataSource).DataSource;
                rows.Rows.Add("设备购置", "教务处", "60");
                rows.Rows.Add("场地建设", "后勤处", "40");
                // This opens a file dialog, which the OnOpenFile(source) step answers.
                Click(ViewOf(edit), "buttonAddAttachment");
            }, OnOpenFile(source));

            Data data = ReadData("2024", "20240001");
            Assert.Equal(new[] { "设备购置 教务处 60", "场地建设 后勤处 40" }, data.UseFunds.Select(u => u.capitaluse + " " + u.industry + " " + u.projtotamt));
            // budttotamt was not given for the rows, so it is saved as null.
            Assert.Null(data.UseFunds[0].budttotamt);
            AttachmentBase a = Assert.Single(data.AttachmentInfo);
            Assert.Equal("说明.txt", a.filename);
            // The file is copied into UserData\Attachment\<guid>\ and stored with a path relative
            // to the startup folder.
            Assert.Equal(@"UserData\Attachment\" + a.guid + @"\说明.txt", a.fileurl);
            Assert.Equal("附件内容", File.ReadAllText(Application.StartupPath + @"\" + a.fileurl));

            // Opening the project again shows both.
            Drive(() => Click(main, "buttonView"), On<FormProjectList>(ChooseFirst), On<FormEdit>(edit =>
            {
                Assert.Equal(2, Field<WGridView>(ViewOf(edit), "gridFunds").RowCount);
                Assert.Equal("说明.txt", Field<WGridView>(ViewOf(edit), "gridAttachment").Rows[0].Cells["filename"].Value);
                Click(edit, "buttonClose");
            }));
        }
    }
}
