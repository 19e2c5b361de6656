/*
 * Runs the program in the user's session instead of as a service. Run opens a named-pipe host for
 * this object and starts the program. It then shows the tray form wired to each external service's
 * output and blocks in the Windows Forms message loop. The program is stopped when that loop ends,
 * or by Stop, which also ends the process. Dispose closes the pipe host, aborting it instead if it
 * is faulted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Autofac;
using TeldaTec.ApplicationServices;
using TeldaTec.Infrastructure.Runtime.Abstract;
using TeldaTec.Infrastructure.Runtime.Host;

namespace TeldaTec.Infrastructure.Runtime
{
    /// <summary>
    /// Single instance mode lets RunnerHost host this already-built object instead of having WCF
    /// create new ones.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class StandaloneRunner : IApplicationRunner, IStandaloneRunnerService, IDisposable
    {
        private Lazy<IProgram> _program;
        private RunnerHost _host = new RunnerHost();


        private readonly IEnumerable<IExternalService> _externalServices;

        [DllImport("user32.dll", EntryPoint = "MessageBox", CharSet = CharSet.Auto)]
        public static extern int MessageBox(IntPtr hWnd, string text, string caption, int options);

        public StandaloneRunner(Lazy<IProgram> program,IEnumerable<IExternalService> externalServices)
        {
            _program = program;
            _externalServices = externalServices;
        }

        public bool IsServiceRunner
        {
            get
            {
                // false makes Launcher pick this runner when RunAsApp is set.
                return false;
            }
        }

        public void Run()
        {
            // The host opens before the program starts, so a failure to open the pipe throws
            // before any program work begins.
            _host.StartHost(this);
            _program.Value.Start();

            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            var standaloneForm = new StandaloneForm.EndPointStandaloneForm();

            foreach (var externalService in _externalServices)
            {
                externalService.OnOutput += standaloneForm.NotifyNewOutput;
            }

            // Run without a form keeps looping until Application.Exit, which here only the tray
            // exit item calls; closing the window does not end it.
            System.Windows.Forms.Application.Run();
            _program.Value.Stop();
        }

        public void Stop()
        {
            _program.Value.Stop();
            Environment.Exit(0);
        }


        #region Dispose

        public void Dispose()
        {

            var host = _host.GetHost();
            // Null when StartHost never assigned a host.
            if (host == null)
            {
                return;
            }
            if (host.State == CommunicationState.Faulted)
            {
                // A faulted host cannot be closed gracefully, so it is aborted; otherwise it is
                // closed with no wait.
                host.Abort();
            }
            else
            {
                host.Close(TimeSpan.Zero);
            }
        }
        #endregion
    }
}
