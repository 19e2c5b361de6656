/*
 * Wraps a System.Diagnostics.Process that launches ZalraVoWorker.exe from the current directory,
 * passing Start's argument string on its command line. After Dispose the field is null: Kill then
 * does nothing, ProcessId returns 0, and Start and WaitForExit throw InvalidOperationException.
 */
using System;
using GarvaTix.Domain.WorkerClient;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Net.Mime;

namespace GarvaTix.Infrastructure
{
    public class WorkerProcess : IWorkerProcess
    {
        Process _worker;

        public WorkerProcess()
        {
            _worker = new Process();
            var start = _worker.StartInfo;
            // With shell execution off, the executable is launched directly, so its working
            // directory and arguments apply as set.
            start.UseShellExecute = false;
            start.WorkingDirectory = Environment.CurrentDirectory;
            start.FileName = Path.Combine(Environment.CurrentDirectory, "ZalraVoWorker.exe");
        }

        #region IDisposable

        public void Dispose()
        {
            var worker = Interlocked.Exchange(ref _worker, null);
            if (worker == null)
                return;
            worker.Dispose();
        }

        #endregion


        public int ProcessId
        {
            get 
            {
                var worker = _worker;
                if (worker == null)
                    return 0;
                // Process.Id throws when no process has been started yet.
                return worker.Id;
            }
        }


        public void Kill()
        {
            var worker = _worker;
            if (worker == null)
                return;
            worker.Kill();
        }

        public void Start(string arguments)
        {
            var worker = _worker;
            if (worker == null)
                throw new InvalidOperationException();


            worker.StartInfo.Arguments = arguments;
            worker.Start();
        }

        public bool WaitForExit(TimeSpan timeout)
        {
            var worker = _worker;
            if (worker == null)
                throw new InvalidOperationException();
            // The timeout is truncated to whole milliseconds, so 5 seconds becomes 5000.
            return worker.WaitForExit((int) timeout.TotalMilliseconds);
        }
    }
}
