/*
 * Hosts the program as a Windows service. Run moves the working directory to the executable's
 * folder and hands this object to the service control manager, which then calls OnStart and OnStop
 * to start and stop the program. The service name is taken from the program's Name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using TeldaTec.Infrastructure.Runtime.Abstract;


namespace TeldaTec.Infrastructure.Runtime.WindowsServices
{
    internal class WindowsServiceRunner : ServiceBase, IApplicationRunner
    {        
        private IProgram _program;

        private System.ComponentModel.IContainer components = null;
        
        public WindowsServiceRunner(IProgram program)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets a placeholder name that this line
            // overrides.
            ServiceName = program.Name;
            this._program = program;
        }

        public bool IsServiceRunner
        {
            // true makes Launcher choose this runner when RunAsApp is not set.
            get { return true;}            
        }

        public void Run()
        {  // switch current directory

            // Service processes do not start in the install folder, and paths such as the config
            // and temp folders are built from the current directory, so the switch must happen
            // before the program starts.
            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Trace.TraceInformation("Swithcing current dirctory from '" + Environment.CurrentDirectory + "' to '" + executablePath + "'");
            Environment.CurrentDirectory = executablePath;             
            
            // Blocks until the service stops.
            ServiceBase.Run(new[]
            {
                this
            });
        }

        protected override void OnStart(string[] args)
        {
            Trace.TraceInformation("WindowsServiceRunner.OnStart called");
            _program.Start();            
            Trace.TraceInformation("WindowsServiceRunner.OnStart done");            
        }

        protected override void OnStop()
        {
            Trace.TraceInformation("WindowsServiceRunner.OnStop called");
            try
            {
                _program.Stop();
                  
            }
            catch(Exception e)
            {
                Trace.TraceInformation("WindowsServiceRunner.OnStop - error: " + e.ToString());
                // Rethrown after logging, so the failure still reaches ServiceBase instead of the
                // stop looking successful.
                throw;
            }
            Trace.TraceInformation("WindowsServiceRunner.OnStop done");           
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "WindowsService";
        }
    }
}
