// Under Mono, Application.StartupPath is the folder of the exe that mono was started with. So each
// test runs its body in a child "mono WorkPlatform.Tests.exe <class> <method>" started from a fresh
// copy of the test output folder: SystemData sits beside it and UserData there is the test's own.
// The test passes in the runner when the child exits 0; the child prints what failed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkPlatform.Tests
{
    public static class Host
    {
        static bool child;

        [STAThread]
        public static int Main(string[] args)
        {
            child = true;
            try
            {
                Type type = typeof(Host).Assembly.GetType(args[0], true);
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e);
                return 1;
            }
        }

        /// <summary>In the runner: runs the calling test in a child process and returns true.
        /// In the child: returns false, so the test body runs.</summary>
        public static bool InParent(object test, [CallerMemberName] string method = null)
        {
            if (child)
            {
                return false;
            }
            string dir = Path.Combine(Path.GetTempPath(), "wp-test-" + Guid.NewGuid().ToString("N"));
            CopyDir(AppDomain.CurrentDomain.BaseDirectory, dir);
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("mono",
                    "--debug \"" + Path.Combine(dir, "WorkPlatform.Tests.exe") + "\" " + test.GetType().FullName + " " + method);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.WorkingDirectory = dir;
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                psi.EnvironmentVariables["LANG"] = "C.UTF-8";
                // Mono's file dialogs keep their last folder in ~/.mono: give each child its own.
                psi.EnvironmentVariables["HOME"] = dir;
                StringBuilder output = new StringBuilder();
                DataReceivedEventHandler collect = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                using (Process p = new Process { StartInfo = psi })
                {
                    p.OutputDataReceived += collect;
                    p.ErrorDataReceived += collect;
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    if (!p.WaitForExit(90000))
                    {
                        p.Kill();
                        p.WaitForExit();
                        Assert.Fail(method + " did not finish within 90 s\n" + output);
                    }
                    p.WaitForExit();
                    Assert.True(p.ExitCode == 0, output.ToString());
                }
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
            return true;
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) == "SystemData" || Path.GetFileName(from) == "SystemData")
                    CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }

    /// <summary>Answers the windows that an action opens, in order, while the action runs.</summary>
    public static class Ui
    {
        public class Step
        {
            public string Name;
            public Func<Form, bool> Match;
            public Action<Form> Act;
        }

        public static Step On<T>(Action<T> act) where T : Form
        {
            return new Step { Name = typeof(T).Name, Match = f => f is T, Act = f => act((T)f) };
        }

        /// <summary>A message box: act gets its text, then OK closes it.</summary>
        public static Step OnMessage(Action<string> act)
        {
            return new Step
            {
                Name = "MessageBox",
                Match = f => f.GetType().Name == "MessageBoxForm",
                Act = f => { act(Field<string>(f, "msgbox_text")); f.DialogResult = DialogResult.OK; }
            };
        }

        /// <summary>Mono's open-file dialog: types the path and presses its Open button.</summary>
        public static Step OnOpenFile(string path)
        {
            return OnCommonDialog<OpenFileDialog>(d =>
            {
                Field<ComboBox>(d, "fileNameComboBox").Text = path;
                Field<Button>(d, "openSaveButton").PerformClick();
            });
        }

        /// <summary>Mono's folder dialog: chooses the folder and presses OK.</summary>
        public static Step OnFolder(string path)
        {
            return OnCommonDialog<FolderBrowserDialog>(d =>
            {
                d.SelectedPath = path;
                Field<Button>(d, "okButton").PerformClick();
            });
        }

        static Step OnCommonDialog<T>(Action<T> act) where T : CommonDialog
        {
            return new Step
            {
                Name = typeof(T).Name,
                Match = f => f.GetType().Name == "DialogForm" && Field<object>(f, "owner") is T,
                Act = f => act((T)Field<object>(f, "owner"))
            };
        }

        public static void Drive(Action start, params Step[] steps)
        {
            Queue<Step> queue = new Queue<Step>(steps);
            HashSet<Form> seen = new HashSet<Form>();
            Exception error = null;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    if (error == null && queue.Count > 0 && DateTime.Now > deadline)
                        error = new TimeoutException("no " + queue.Peek().Name + " was shown");
                    if (error != null)
                    {
                        // After a failure every window that is still open or opens later is closed.
                        CloseAll();
                        return;
                    }
                    if (queue.Count == 0)
                        return;
                    List<Form> shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                    // A window under a modal loop (even one just answered) waits until the loop ends.
                    bool modal = seen.Concat(shown).Any(f => f.Modal);
                    Form form = shown.FirstOrDefault(f => !seen.Contains(f) && (f.Modal || !modal) && queue.Peek().Match(f));
                    if (form == null)
                        return;
                    seen.Add(form);
                    Step step = queue.Dequeue();
                    // Mono's timer does not tick again while a tick runs, so a step that opens a
                    // dialog runs after the tick, and the next step can answer that dialog.
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        try
                        {
                            step.Act(form);
                        }
                        catch (Exception e)
                        {
                            error = error ?? e;
                        }
                    });
                };
                timer.Start();
                try
                {
                    start();
                }
                catch (Exception e)
                {
                    // A failed step closes every window, and start may then fail too: report the step.
                    error = error ?? e;
                }
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            Assert.True(queue.Count == 0, "never shown: " + string.Join(", ", queue.Select(s => s.Name)));
        }

        static void CloseAll()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
            {
                if (f.Modal)
                    f.DialogResult = DialogResult.Cancel;
                else
                    f.Close();
            }
        }

        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null)
                    return (T)fi.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>Clicks a button or tool strip button held in a field of owner.</summary>
        public static void Click(object owner, string name)
        {
            object item = Field<object>(owner, name);
            if (item is ToolStripItem)
                ((ToolStripItem)item).PerformClick();
            else
                ((Button)item).PerformClick();
        }
    }
}
