/*
 * Builds the Autofac container, resolves the launcher and passes the command-line arguments to it.
 */
using System;
using Autofac;
using TeldaTec.Infrastructure;
using TeldaTec.Infrastructure.Startup.Abstract;

namespace TeldaTec
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            new RuntimeContainer().BuilderInstance().Build().Resolve<ILauncher>().Run(args);
        }
    }
}
