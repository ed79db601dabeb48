/*
 * Every ten minutes, checks whether the last successful settings backup is more than a day old
 * and, if so, uploads a new one through SettingsBackupHelper; that helper sets the timestamp only
 * after a successful upload, so a failed upload is retried on a later tick.
 */
using System;
using System.Timers;
using EventLogger;

namespace FENROREX.Fiskalizator.Common.Backup
{
    public class BackupTimerHelper
    {
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        public BackupTimerHelper()
        {
            _timer.Elapsed += _timer_Elapsed;
            _timer.Interval =
                TimeSpan.FromMinutes(10)
                    .TotalMilliseconds;
            // Setting Enabled to true already starts the timer here, so ticks begin at
            // construction; Run's Start sets the same state.
            _timer.Enabled = true;
        }

        public void Run()
        {
            _timer.Start();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Example: a last backup 25 hours ago lies before Now minus one day, so a backup is
            // sent; at 23 hours nothing happens until a later tick.
            if(DateTime.Now.AddDays(-1) > Config.LastBackupApplicationConfig)
            {
                SettingsBackupHelper.SendBackup();
            }
        }
    }
}
