using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AACE.Localization;
using EventLogger;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Backup;

namespace FENROREX.Fiskalizator
{
    static class Program
    {
        /// <summary>
        /// One instance per computer: settings, language, the services on the printers' ports, the
        /// daily settings backup when a shop is set, then the main window; the services stop on exit.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            PreSettings.Initialize(args);
            AppSubscriptionHelper.SetForceCheckSubscription(args);
            ApplicationType.SetType(CurrentAppBranch.Branch);

            using (var mutex = new Mutex(true, ApplicationType.MutexName, out bool firstInstance))
            {
                if (!firstInstance)
                    return;

                // Under Mono a synchronous panel call on the UI thread can wait on this context until its timeout.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Log.LogName = ApplicationType.AppName;
                Log.ApplicationName = ApplicationType.AppName;
                Log.ApplicationVersion = Application.ProductVersion;

                Config.Load();
                Loc.AddLangpackDir(Application.StartupPath);
                Lang language = Loc.ReadLanguageFromCfg(Path.Combine(Application.StartupPath, "Language.cfg"));
                Loc.Initialize(language == Lang.En ? Lang.En : Lang.Pl);
                Loc.AdjustApplicationCulture();

                Services.Start();
                BackupTimerHelper backup = string.IsNullOrEmpty(Config.ShopName) ? null : new BackupTimerHelper();

                Application.Run(new MainForm());
                Services.Stop();
                GC.KeepAlive(backup);
            }
        }
    }
}
