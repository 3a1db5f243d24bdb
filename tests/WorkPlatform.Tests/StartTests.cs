/*
 * Runs the program through its non-public static Program.Main to test the first start. With no
 * config file the welcome dialog appears. Choosing a company writes it to the config, while
 * cancelling writes nothing. FormWorkSpace.Check then shows whether a later start would skip the
 * welcome dialog.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static WorkPlatform.Tests.Ui;

namespace WorkPlatform.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Main is found by reflection because it is not public, and it runs under Drive so the
        /// steps can handle each window it opens.
        /// </summary>
        static void RunProgram(params Step[] steps)
        {
            MethodInfo main = typeof(FormWorkSpace).Assembly.GetType("WorkPlatform.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Drive(() => main.Invoke(null, null), steps);
        }

        [Fact]
        public void First_start_shows_the_welcome_dialog_and_the_chosen_company_is_kept()
        {
            if (Host.InParent(this)) return;
            // Precondition: no config file exists, so the program has to show the welcome dialog.
            Assert.False(File.Exists(FormWorkSpace.configFileName()));
            // Another program has the company list open for reading.
            FileStream reader = File.OpenRead(Path.Combine(Application.StartupPath, "SystemData", "CompanyList.xml"));
            RunProgram(
                On<FormWelcome>(w =>
                {
                    ListBox companies = Field<ListBox>(w, "listBoxCompany");
                    Assert.Equal(3, companies.Items.Count);
                    // Index 1 of the three entries is the company that the label and the alias WJW
                    // are checked against below.
                    companies.SelectedIndex = 1;
                    Click(w, "buttonOk");
                }),
                On<FormWorkSpace>(main =>
                {
                    Assert.Equal("单位：市卫生健康委员会", Field<System.Windows.Forms.Label>(main, "labelCompany").Text);
                    main.Close();
                }));
            reader.Close();

            UserConfig config = (UserConfig)Common.UserDataDeserializeByPath(FormWorkSpace.configFileName(), typeof(UserConfig));
            Assert.Equal("WJW", config.Company.indyalias);
            // No project has been created, so the count list starts empty.
            Assert.Empty(config.CountInfo);
            // The next start goes straight to the main window.
            Assert.True(new FormWorkSpace().Check());
        }

        [Fact]
        public void Cancelling_the_welcome_dialog_ends_the_program_without_a_company()
        {
            if (Host.InParent(this)) return;
            RunProgram(On<FormWelcome>(w => Click(w, "buttonCancel")));

            // After cancelling, no visible form is left and no config file is written, so Check
            // still reports false.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible);
            Assert.False(File.Exists(FormWorkSpace.configFileName()));
            Assert.False(new FormWorkSpace().Check());
        }
    }
}
