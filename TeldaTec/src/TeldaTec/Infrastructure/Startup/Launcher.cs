/*
 * Picks one application runner from the command line and runs it: the first non-service runner
 * when RunAsApp is set, otherwise the first service runner.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.ServiceModel;
using Autofac;
using TeldaTec.DomainServices;
using TeldaTec.Infrastructure.Runtime;
using TeldaTec.Infrastructure.Runtime.Abstract;
using TeldaTec.Infrastructure.Runtime.Host;
using TeldaTec.Infrastructure.Runtime.WindowsServices;
using TeldaTec.Infrastructure.Startup.Abstract;

namespace TeldaTec.Infrastructure.Startup
{
    internal class Launcher : ILauncher
    {
        private Func<string[], ICmdOptions> _cmdOptionsFnc;
        private IEnumerable<IApplicationRunner> _runners; 

        public Launcher(Func<string[], ICmdOptions> cmdOptionsFnc,IEnumerable<IApplicationRunner> runners)
        {
            _cmdOptionsFnc = cmdOptionsFnc;
            _runners = runners;
        }

        public void Run(string[] args)
        {
            if (args == null) throw new ArgumentNullException("args");

            var runAsApp = _cmdOptionsFnc(args).RunAsApp;

            // First throws InvalidOperationException when no runner of the wanted kind is
            // registered; with several, the first in the sequence wins.
            var runner = _runners.Where(p => runAsApp ? !p.IsServiceRunner : p.IsServiceRunner).First();
            runner.Run();
        }
    }
}
