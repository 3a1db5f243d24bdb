/*
 * Starts the application: when the process runs as administrator or from a path not starting with
 * "C:", it opens the workspace form, first showing a welcome dialog if the workspace's Check
 * returns false; otherwise it relaunches its own executable with the runas verb to request
 * elevation, and this instance exits.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Principal;

namespace WorkPlatform
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            WindowsPrincipal wp = new WindowsPrincipal(currentIdentity);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (wp.IsInRole(WindowsBuiltInRole.Administrator) || !Application.ExecutablePath.StartsWith("C:"))
            {
                Application.EnableVisualStyles();
                FormWorkSpace formWork = new FormWorkSpace();
                if (!formWork.Check())
                {
                    FormWelcome ws = new FormWelcome();
                    formWork.AddOwnedForm(ws);
                    formWork.Show();
                    // DoEvents lets the just-shown workspace paint before the modal welcome dialog
                    // takes over input.
                    Application.DoEvents();
                    // Any result other than OK, including closing the dialog, exits before the
                    // message loop starts.
                    if (ws.ShowDialog(formWork) != DialogResult.OK)
                    {
                        Application.Exit();
                        return;
                    }
                }
                Application.Run(formWork);
            }
            else
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = Application.ExecutablePath;
                startInfo.Verb = "runas";
                // Declining the elevation prompt throws; the program then just exits.
                try { Process.Start(startInfo); } catch (System.ComponentModel.Win32Exception) { }
                Application.Exit();
            }
        }
    }
}
