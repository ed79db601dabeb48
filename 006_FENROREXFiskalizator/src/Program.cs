using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AACE.Localization;
using EventLogger;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Backup;
using FENROREX.Fiskalizator.Common.Certificate;

namespace FENROREX.Fiskalizator
{
    static class Program
    {
        /// <summary>
        /// One instance per computer: settings, language, the HTTPS certificate, the services on the
        /// printers' ports, the daily settings backup and the event upload when a shop is set, then the
        /// main window; the services stop on exit.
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

                CertificateHelper.Run();
                CertificateHelper.StartCertificateTimer();
                Services.Start();
                BackupTimerHelper backup = string.IsNullOrEmpty(Config.ShopName) ? null : new BackupTimerHelper();
                // Off the UI thread; what the panel does not take stays in the log for the next start.
                if (!string.IsNullOrEmpty(Config.ShopName))
                    Task.Run(() => Log.SendEvents(Config.ShopName, Config.PanelLogin, Config.PanelPassword));

                Application.Run(new MainForm());
                Services.Stop();
                GC.KeepAlive(backup);
            }
        }
    }
}
