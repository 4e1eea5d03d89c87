/*
 * Hosts the time tracking loop either as a Windows service or, when run interactively, in the
 * console. Start applies logging limits from app settings and builds one timetrackService per
 * cloud account that has the service, or a single one with an empty id when CheckCloud returns
 * false. It then drops any service without a connection string and waits for the start of the next
 * minute. A timer then calls CheckStatus every 60 seconds, which runs ProcessService for all kept
 * services in parallel. Start blocks on autoEvent until OnStop or Stop sets it, and then disposes
 * the timer.
 */
using DataLayer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using time.track;
using track.domain.Entities;
using track.domain;
using track.composition;
using Serilog.Events;
using track.infrastructure.logging;

namespace time.track
{
    class Program
    {
        /// <summary>
        /// Created by each Start call; setting it releases Start's wait so the timer gets disposed.
        /// It is null until Start has run.
        /// </summary>
        private static AutoResetEvent autoEvent;
        /// <summary>
        /// Filled by Start before the timer begins and read on every CheckStatus tick; only
        /// services kept here are ever processed.
        /// </summary>
        private static readonly List<timetrackService> listServices = new List<timetrackService>();
        public const string ServiceName = "timetrack_Service";

        public class Service : ServiceBase
        {
            private Thread _thread;
            private readonly ManualResetEvent _shutdownEvent = new ManualResetEvent(false);

            public Service()
            {
                ServiceName = Program.ServiceName;
            }

            protected override void OnStart(string[] args)
            {
                // Start blocks until stop is requested, so it runs on its own thread to let
                // OnStart return; as a background thread it does not keep the process alive.
                _thread = new Thread(() => Program.Start("service mode"))
                {
                    Name = "ServiceThread",
                    IsBackground = true
                };
                _thread.SetApartmentState(ApartmentState.STA);
                _thread.Start();
            }

            protected override void OnStop()
            {
                _shutdownEvent.Set();
                // Releasing autoEvent lets Start return and dispose the timer; before the worker
                // thread has created it there is nothing to release. _shutdownEvent is only set
                // and disposed here.
                Program.autoEvent?.Set();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _shutdownEvent.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        [STAThread]
        static void Main()
        {
            // UserInteractive is false when the service control manager launches the process.
            if (!Environment.UserInteractive)
            {
                // Standard service host creation pattern (avoid async Main for .NET Framework)
                using (var service = new Service())
                {
                    ServiceBase.Run(service);
                }
            }
            else
            {
                // Console / debug mode
                Start("console mode");
                // Reached only after Start returns, which first needs autoEvent to be set.
                Stop();
            }
        }

        private static void Start(string startMode)
        {
            autoEvent = new AutoResetEvent(false);

            // Any exception while reading or applying these settings skips the remaining ones, so
            // those stay on their defaults.
            try
            {
                string levelStr = ConfigurationManager.AppSettings["LogLevel"];
                LogEventLevel parsedLevel;
                if (!string.IsNullOrWhiteSpace(levelStr) &&
                    Enum.TryParse(levelStr.Trim(), ignoreCase: true, out parsedLevel))
                {
                    AppLog.SetMinimumLevel(parsedLevel);
                }

                string sizeCapStr = ConfigurationManager.AppSettings["LogFileSizeLimitMB"];
                long logMaxMb;
                if (!string.IsNullOrWhiteSpace(sizeCapStr) &&
                    long.TryParse(sizeCapStr.Trim(), out logMaxMb) && logMaxMb >= 0)
                {
                    // Megabytes become bytes, e.g. 10 gives 10 * 1024 * 1024 = 10485760; zero is
                    // accepted here, while a retained count of zero below is not.
                    AppLog.SetFileSizeLimitBytes(logMaxMb * 1024L * 1024L);
                }

                string backupsStr = ConfigurationManager.AppSettings["LogRetainedFileCount"];
                int backupCount;
                if (!string.IsNullOrWhiteSpace(backupsStr) &&
                    int.TryParse(backupsStr.Trim(), out backupCount) && backupCount > 0)
                {
                    AppLog.SetRetainedFileCountLimit(backupCount);
                }
            }
            catch
            {
                // invalid value keeps the defaults
            }

            List<string> database;
            if (timetrackService.CheckCloud(out database))
            {
                foreach (var item in database)
                {
                    AppLog.Log.Info(item);
                    // Each entry is expected as account and flag separated by '|'; an entry
                    // without '|' is only logged.
                    var split = item.Split('|');
                    if (split.Length > 1)
                    {
                        // Convert.ToBoolean accepts only true or false text, ignoring case and
                        // surrounding spaces; other text throws, and Start does not catch it.
                        if (Convert.ToBoolean(split[1]) == true)
                        {
                            AppLog.Log.Info("Start service for account: " + split[0]);
                            listServices.Add(new timetrackService(split[0], false));
                        }
                        else
                        {
                            AppLog.Log.Info("Account, does not have service on cloud: " + split[0]);
                            // This instance is not added to listServices, so no timer tick
                            // processes it.
                            new timetrackService(split[0], true);
                        }
                    }
                }
            }
            else
            {
                listServices.Add(new timetrackService("", false));
            }

            // Iterating over a copy lets Remove change listServices inside the loop.
            foreach (var service in listServices.ToList())
            {
                // A client without a connection string is left out; the others still run.
                if (string.IsNullOrEmpty(service.SqlConnectionString))
                {
                    AppLog.Log.Info("Client " + service.ClientId + " does not have a database or it is invalid!");
                    listServices.Remove(service);
                }
            }

            AppLog.Log.Info("Starting " + startMode);

            // sleeping to keep the time base in 60s
            int sleepSeconds = 60 - DateTime.Now.Second;
            AppLog.Log.Debug("Sleep for(seconds), to start at 0s: " + sleepSeconds);
            // The wait is 1 to 60 seconds: at second 45 it is 15, at second 0 a full 60, so the
            // first tick lands at second 0 of a minute.
            Thread.Sleep(sleepSeconds * 1000);
            // Due time 0 runs CheckStatus at once, then every 60000 ms on thread pool threads; the
            // autoEvent passed as state is not read by CheckStatus.
            Timer StateTimer = new Timer(new TimerCallback(CheckStatus), autoEvent, 0, 60000);

            autoEvent.WaitOne();

            StateTimer.Dispose();
        }

        public static void CheckStatus(Object stateInfo)
        {
            try
            {

                List<Task> tasks = new List<Task>();

                foreach (var service in listServices)
                {
                    
                    // One task per service lets clients run side by side; each task logs its own
                    // exception so one failing client does not stop the others.
                    var t = Task.Run(() =>
                    {
                        try
                        {
                            if(service.UseCloud == true)
                            {
                                AppLog.Log.Info("Check status of client: " + service.ClientId);
                            }
                            service.ProcessService();
                        }
                        catch (Exception e)
                        {
                            AppLog.Log.Error("", e);
                        }
                    }
                    );
                    tasks.Add(t);
                }

                // The tick ends only when every service's ProcessService has finished or failed.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                AppLog.Log.Error("", e);
            }
        }

        private static void Stop()
        {
            autoEvent.Set();
        }
    }
}
