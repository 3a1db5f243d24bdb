// Drives the program as a user does: the main window with a saved company, and FormEdit's inputs,
// which ViewEdit names after their Label.xml keys.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WorkPlatform.Controls;
using Xunit;
using static WorkPlatform.Tests.Ui;

namespace WorkPlatform.Tests
{
    public static class App
    {
        public const string ProjType = "基本建设";

        /// <summary>The main window of an installation whose company (市教育局) was chosen before.</summary>
        public static FormWorkSpace OpenMain(int year = 2024)
        {
            UserConfig config = new UserConfig { Company = Common.CompanyList()[0], CountInfo = new List<KV>() };
            Directory.CreateDirectory(Application.StartupPath + @"\" + FormWorkSpace.datapath);
            Common.UserDataSerialize(config, FormWorkSpace.configFileName());
            FormWorkSpace main = new FormWorkSpace();
            Assert.True(main.Check());
            main.Show();
            Field<ComboBox>(main, "comboBoxType").SelectedItem = ProjType;
            SetYear(main, year);
            return main;
        }

        public static void SetYear(FormWorkSpace main, int year)
        {
            Field<NumericUpDown>(main, "numericYear").Value = year;
        }

        public static View.ViewEdit ViewOf(FormEdit edit)
        {
            return Field<View.ViewEdit>(edit, "viewEdit");
        }

        public static IInput Input(FormEdit edit, string key)
        {
            return (IInput)ViewOf(edit).Controls.Find(key, true)[0];
        }

        public static string Info(FormEdit edit)
        {
            return Field<System.Windows.Forms.Label>(edit, "labelInfo").Text;
        }

        /// <summary>Sets inputs by key: "key", "value", "key", "value", ...</summary>
        public static void Fill(FormEdit edit, params string[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                IInput input = Input(edit, pairs[i]);
                if (input is WDateTimePicker)
                    ((WDateTimePicker)input).Checked = true;
                input.Value = pairs[i + 1];
            }
        }

        /// <summary>Every required field of a new project.</summary>
        public static void FillRequired(FormEdit edit, string name)
        {
            Fill(edit, "projname", name, "prosrc", "1", "amttype", "1", "amtclass", "102", "injtmode", "2",
                "projtotamt", "100", "projadmin", "张三", "contact", "13800000000",
                "startyear", "2024-03", "endyear", "2025-12", "projdesc", "新建教学楼一栋", "decldate", "2024-05-01");
        }

        /// <summary>"新建项目" in the main window: fills the required fields, then more, and saves.
        /// Windows that more or the save opens are answered by steps.</summary>
        public static void CreateProject(FormWorkSpace main, string name, System.Action<FormEdit> more = null, params Step[] steps)
        {
            List<Step> all = new List<Step>();
            all.Add(On<FormEdit>(edit =>
            {
                FillRequired(edit, name);
                if (more != null)
                    more(edit);
                Click(edit, "buttonSave");
            }));
            all.AddRange(steps);
            all.Add(OnMessage(m => Assert.Equal("保存成功.", m)));
            Drive(() => Click(main, "buttonNew"), all.ToArray());
        }

        public static List<ProjectInfo> ReadList()
        {
            return (List<ProjectInfo>)Common.UserDataDeserializeByPath(FormWorkSpace.listProjName(ProjType), typeof(List<ProjectInfo>));
        }

        public static ProjectInfo ReadProject(string year, string code)
        {
            return (ProjectInfo)Common.UserDataDeserializeByPath(FormWorkSpace.projFileName(year, code, ProjType), typeof(ProjectInfo));
        }

        public static Data ReadData(string year, string code)
        {
            return (Data)Common.UserDataDeserializeByPath(FormWorkSpace.projDataName(year, code, ProjType), typeof(Data));
        }
    }
}
