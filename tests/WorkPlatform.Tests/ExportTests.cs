/*
 * Checks that a year's projects are exported into one zip. Projects are created through the main
 * window, and the export button is driven through the folder dialog and the result message. The
 * zip's entries and its ProjectData.Xml are then read back. Each test body runs in a child process
 * through Host.InParent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using static WorkPlatform.Tests.App;
using static WorkPlatform.Tests.Ui;

namespace WorkPlatform.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Folder beside the program where exports are written, created if missing.
        /// </summary>
        static string OutDir()
        {
            string dir = Path.Combine(Application.StartupPath, "out");
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Export_packs_the_years_projects_and_their_attachments_into_one_zip()
        {
            // True in the runner, which has already run this body in a child process and checked
            // its exit code.
            if (Host.InParent(this)) return;
            string source = Path.Combine(Application.StartupPath, "说明.txt");
            File.WriteAllText(source, "附件内容");
            FormWorkSpace main = OpenMain();
            // The first project also sets the adjustment fields. The second adds the source file
            // as an attachment through the open-file dialog.
            CreateProject(main, "第一中学教学楼", edit =>
                Fill(edit, "adjusttype", "1", "adjustdate", "2024-06-01", "appropin", "财预〔2024〕12号"));
            CreateProject(main, "第二中学操场", edit => Click(ViewOf(edit), "buttonAddAttachment"), OnOpenFile(source));
            string outDir = OutDir();
            // The second project gets code 20240002, so its first attachment is the file just
            // added.
            AttachmentBase a = ReadData("2024", "20240002").AttachmentInfo[0];
            // Another program has the attachment open for reading.
            using (File.OpenRead(Application.StartupPath + @"\" + a.fileurl))
                Drive(() => Click(main, "buttonExport"),
                    OnFolder(outDir),
                    OnMessage(m => Assert.Equal("成功导出到文件" + outDir + @"\2024年JYJ基本建设项目包.Zip", m)));

            using (ZipFile zip = new ZipFile(Path.Combine(outDir, "2024年JYJ基本建设项目包.Zip")))
            {
                string entry = "Attachment/" + a.guid + "/说明.txt";
                // The zip holds exactly the data file and the attachment, in that order, and the
                // attachment's entry path uses forward slashes.
                Assert.Equal(new[] { "ProjectData.Xml", entry }, zip.Cast<ZipEntry>().Select(e => e.Name));
                Assert.Equal("附件内容", new StreamReader(zip.GetInputStream(zip.GetEntry(entry))).ReadToEnd());

                XElement root = XDocument.Load(zip.GetInputStream(zip.GetEntry("ProjectData.Xml"))).Root;
                Assert.Equal("基本建设", (string)root.Attribute("Type"));
                List<XElement> lists = root.Elements("List").ToList();
                Assert.Equal(new[] { "第一中学教学楼", "第二中学操场" }, lists.Select(l => (string)l.Element("ProjectInfo").Attribute("projname")));
                XElement first = lists[0].Element("ProjectInfo");
                Assert.Equal("2024-05-01", (string)first.Attribute("decldate"));
                // The adjustment fields leave the ProjectInfo element and reappear in a separate
                // AdjustInfo element, with the document number as its text.
                Assert.Null(first.Attribute("adjusttype"));
                Assert.Null(first.Attribute("adjustdate"));
                XElement adjust = lists[0].Element("AdjustInfo");
                Assert.Equal("1 2024-06-01 财预〔2024〕12号", (string)adjust.Attribute("adjusttype") + " " + (string)adjust.Attribute("adjustdate") + " " + adjust.Value);
                // Inside the XML the attachment path uses backslashes, both in the project's list
                // and in the root's AttachmentInfo.
                string url = @"Attachment\" + a.guid + @"\说明.txt";
                Assert.Equal(url, (string)lists[1].Element("AttachmentInfo").Element("Attachment").Attribute("fileurl"));
                Assert.Equal(url, (string)root.Element("AttachmentInfo").Element("Attachment").Attribute("fileurl"));
            }
            // The data file built for the zip must not be left behind in UserData.
            Assert.False(File.Exists(Application.StartupPath + @"\UserData\ProjectData.Xml"));
        }

        [Fact]
        public void Export_refuses_a_year_without_projects_and_reports_a_missing_project_file()
        {
            if (Host.InParent(this)) return;
            FormWorkSpace main = OpenMain();
            // With no projects for 2024, the export stops with a message before any folder dialog
            // opens.
            Drive(() => Click(main, "buttonExport"), OnMessage(m => Assert.Equal("2024年度没有基本建设项目。", m)));

            // The worker's error is shown and the export dialog closes.
            CreateProject(main, "第一中学教学楼");
            // Deleting the saved project file makes the export fail, and the message must name the
            // missing file.
            File.Delete(FormWorkSpace.projFileName("2024", "20240001", ProjType));
            Drive(() => Click(main, "buttonExport"), OnFolder(OutDir()), OnMessage(m => Assert.Contains("20240001.xml", m)));
        }
    }
}
