/*
 * Checks and binds the SSL certificate once on demand, and every four hours after the timer is
 * started. The static constructor only configures the timer; StartCertificateTimer starts it. Run
 * never throws: failures are logged and shown to the user only on request. The timer passes false,
 * so a tick never opens a message box.
 */
using System;
using System.Timers;
using EventLogger;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public static class CertificateHelper
    {
        static CertificateHelper()
        {
            timer = new System.Timers.Timer();
            timer.Elapsed += TimerElapsed;
            timer.Interval =
                TimeSpan.FromHours(4)
                    .TotalMilliseconds;
        }

        private static readonly System.Timers.Timer timer;

        public static void StartCertificateTimer()
        {
            timer.Start();
        }

        public static void Run(bool displayMsgOnScreen = true)
        {
            try
            {
                var cert = new Certificate();
                var manager = new CertificateManager(cert);
                // Check runs before Attach, and an exception from Check skips the attach.
                manager.Check();
                manager.Attach();
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());

                if (displayMsgOnScreen)
                    CertificateInformation.ShowErrorMessage(ex);
            }
        }

        private static void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            Run(false);
        }
    }
}
