using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using DictaRouter;

namespace TorsaLioService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new TorsaLioService());
        }
    }

    /// <summary>
    /// Routes the dictations by the rule files of the routes folder, one cycle every few seconds.
    /// </summary>
    class TorsaLioService : ServiceBase
    {
        /// <summary>
        /// Counted from the end of one cycle to the start of the next, since the timer is rearmed
        /// only after a cycle ends.
        /// </summary>
        private static readonly TimeSpan CycleInterval = TimeSpan.FromSeconds(10);
        private const string BackupPrefix = "backup$ ";
        private const string MagnetPrefix = "magnet$ ";
        private Timer cycleTimer;

        public TorsaLioService()
        {
            ServiceName = "TorsaLioService";
        }

        protected override void OnStart(string[] args)
        {
            Logger.ArchiveLogFile();
            Logger.Log(Logger.SeverityLevel.Info, "TorsaLioService gestartet, Regeln aus " + Utils.GetRoutesFolder);
            // One-shot timer that fires at once and is rearmed only after RunCycle returns, so
            // cycles never overlap. Once OnStop has cleared cycleTimer, the callback no longer
            // rearms.
            cycleTimer = new Timer(_ => { RunCycle(); cycleTimer?.Change(CycleInterval, Timeout.InfiniteTimeSpan); }, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        protected override void OnStop()
        {
            // The field is cleared before disposing so that a cycle still running sees null and
            // does not rearm the timer.
            Timer timer = cycleTimer;
            cycleTimer = null;
            timer?.Dispose();
            Logger.Log(Logger.SeverityLevel.Info, "TorsaLioService beendet.");
            Logger.Shutdown();
        }

        /// <summary>
        /// One cycle: a JobInfo per active rule file, one TransmissionChannel per target, then scan and transmit.
        /// </summary>
        internal static void RunCycle()
        {
            // An exception ends only this cycle. It is logged, and the timer callback still rearms
            // after RunCycle returns.
            try
            {
                var channels = new List<TransmissionChannel>();
                // Only files whose extension is exactly .rt, in any case, are rules. The filter
                // does not rely on the search pattern alone.
                foreach (string ruleFile in Directory.GetFiles(Utils.GetRoutesFolder, "*.rt").Where(f => Path.GetExtension(f).ToLower() == ".rt"))
                {
                    // The first line is the source and the second the target with an optional
                    // prefix. All further lines go to the job untrimmed.
                    List<string> lines = File.ReadAllLines(ruleFile).ToList();
                    if (lines.Count < 2)
                    {
                        Logger.Log(Logger.SeverityLevel.Warning, "Regel ohne Quelle und Ziel wird übersprungen --> " + ruleFile);
                        continue;
                    }

                    string target = lines[1].Trim();
                    bool isBackup = target.StartsWith(BackupPrefix);
                    bool isMagnet = target.StartsWith(MagnetPrefix);
                    // Both prefixes are eight characters long, so BackupPrefix.Length strips
                    // either one. A magnet rule keeps IsBackup false.
                    if (isBackup || isMagnet)
                        target = target.Substring(BackupPrefix.Length).Trim();

                    var job = new JobInfo(lines[0].Trim(), target, lines.Skip(2).ToList(), Path.GetFileNameWithoutExtension(ruleFile))
                    {
                        EraseAudioOnMove = isMagnet
                    };

                    // Rules with the same target (ignoring case) and the same backup flag share
                    // one channel, so magnet and plain rules can share. A backup rule and a plain
                    // rule to the same target get two channels.
                    TransmissionChannel channel = channels.FirstOrDefault(c => c.IsBackup == isBackup && string.Equals(c.Target, target, StringComparison.OrdinalIgnoreCase));
                    if (channel == null)
                    {
                        channel = new TransmissionChannel { Target = target, IsBackup = isBackup, DictNetBasePath = Utils.ValreRiaBasePath };
                        channels.Add(channel);
                    }
                    channel.Jobs.Add(job);
                }

                foreach (TransmissionChannel channel in channels)
                {
                    // A target with '@' that is not a rooted path is a mail address. Such a
                    // channel is transmitted without Scan.
                    if (channel.Target.Contains("@") && !Path.IsPathRooted(channel.Target))
                    {
                        channel.TransmitToEMailTarget();
                        continue;
                    }
                    channel.Scan();
                    channel.TransmitToFilesystemTarget();
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Error, "RunCycle : " + e.ToString());
            }
        }
    }
}
