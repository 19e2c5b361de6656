using GarvaTix.ApplicationServices;

namespace ZalraVoWorker
{
    static class Program
    {
        /// <summary>
        /// The only argument is the pipe address of the parent's WorkerMaster.
        /// </summary>
        static void Main(string[] args)
        {
            new TaskWorkerServer().Run(args[0]);
        }
    }
}
