/*
 * Defaults to running as an app and switches to service mode when any argument, minus its first
 * character, equals "RunAsService" in any case.
 */
using System;
using TeldaTec.Infrastructure.Startup.Abstract;

namespace TeldaTec.Infrastructure.Startup
{
    class CmdOptions : ICmdOptions
    {
        public CmdOptions(string[] args)
        {
            if (args == null) throw new ArgumentNullException("args");

            RunAsApp = true;

            foreach (var arg in args)
            {
                // Drops a prefix such as "/" or "-", so "/runasservice" matches; an empty argument
                // throws ArgumentOutOfRangeException.
                var option = arg.Substring(1);
                if (option.Equals("RunAsService", StringComparison.OrdinalIgnoreCase))
                    RunAsApp = false;
            }
        }

        public bool RunAsApp { get; private set; }
    }
}
