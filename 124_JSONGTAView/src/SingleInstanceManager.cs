/*
 * Enforces a single running copy of the WPF App through the Visual Basic single-instance
 * application base. The first launch runs App inside OnStartup. A later launch hands its command
 * line to OnStartupNextInstance in the running process. That method reads the line as switch and
 * value pairs, then shows a notification, asks to restart, or restarts. Restarting starts a new
 * process and then exits the current one at once with Environment.Exit.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualBasic.ApplicationServices;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.View
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        #region 字段
        private App app;
        #endregion

        #region 构造
        public SingleInstanceManager()
        {
            // With IsSingleInstance set, a second launch does not start a new App. Its arguments
            // go to OnStartupNextInstance instead.
            base.IsSingleInstance = true;
        }
        #endregion

        #region 方法
        /// <summary>
        /// app.Run blocks until the WPF application exits. Returning false then stops the base
        /// class from running its own Windows Forms main loop.
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            this.app = new App();
            this.app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            if (eventArgs.CommandLine != null)
            {
                // i advances by two, so arguments are read as a switch followed by its value. For
                // example, "-Notify", "hi", "-Restart", "msg" checks indexes 0 and 2. A switch at
                // an odd index is never seen. If -Notify, -RestartSoft or -Restart is the last
                // argument, reading i + 1 throws.
                for (int i = 0; i < eventArgs.CommandLine.Count; i++, i++)
                {
                    // Switch names are compared without regard to case. The balloon appears only
                    // when the main window is a MainWindow.
                    if (string.Compare(eventArgs.CommandLine[i], "-Notify", true) == 0)
                    {
                        if (this.app.MainWindow is MainWindow)
                            (this.app.MainWindow as MainWindow).ShowBalloonTip(1000, Lang.Notify, eventArgs.CommandLine[(i + 1)],
                               System.Windows.Forms.ToolTipIcon.Info);
                    }
                    // This switch reads no value, but the loop still skips the argument after it.
                    if (string.Compare(eventArgs.CommandLine[i], "-RestartSoftNoConfirm", true) == 0)
                    {
                        this.RestartSoft();
                    }
                    if (string.Compare(eventArgs.CommandLine[i], "-RestartSoft", true) == 0)
                    {
                        // The value argument becomes the dialog text. The restart happens only if
                        // the user picks the restart-now choice.
                        var result = MessageBoxHelper.ShowDialogWindow(
                            Lang.Restart,
                            eventArgs.CommandLine[(i + 1)],
                            new string[] { Lang.RestartNow, Lang.RestartLater },
                            Lang.RestartNow,
                            Lang.RestartLater);
                        if (result == Lang.RestartNow)
                            this.RestartSoft();
                    }
                    if (string.Compare(eventArgs.CommandLine[i], "-Restart", true) == 0)
                    {
                        var result = MessageBoxHelper.ShowDialogWindow(
                            Lang.Restart,
                            eventArgs.CommandLine[(i + 1)],
                            new string[] { Lang.RestartNow, Lang.RestartLater },
                            Lang.RestartNow,
                            Lang.RestartLater);
                        if (result == Lang.RestartNow)
                            this.RestartPrograme();
                    }
                    else if (string.Compare(eventArgs.CommandLine[i], "-Import", true) == 0)
                    {
                        if (this.app.MainWindow is MainWindow)
                            (this.app.MainWindow as MainWindow).ShowBalloonTip(
                            1000,
                            Lang.Notify,
                            Lang.NoSupportImport,
                            System.Windows.Forms.ToolTipIcon.Info);

                    }
                }
            }
            this.app.Activate();
        }

        /// <summary>
        /// Starts the application's own executable with /waitclose and then ends this process at
        /// once with its current exit code.
        /// </summary>
        private void RestartSoft()
        {
            using (Process soft = new Process())
            {
                soft.StartInfo.FileName = AppContext.ExecFile;
                soft.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                soft.StartInfo.Arguments = "/waitclose";
                soft.Start();
                Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Does the same as RestartSoft, but starts JSON.GTA.Install.exe from the application
        /// directory instead of the application itself.
        /// </summary>
        private void RestartPrograme()
        {
            using (Process soft = new Process())
            {
                soft.StartInfo.FileName = System.IO.Path.Combine(AppContext.ExecPath, "JSON.GTA.Install.exe");
                soft.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                soft.StartInfo.Arguments = "/waitclose";
                soft.Start();
                Environment.Exit(Environment.ExitCode);
            }
        }
        #endregion
    }
}
