/*
 * Contract for a named program that can be started and stopped.
 */
namespace TeldaTec.Infrastructure.Runtime.Abstract
{
    internal interface IProgram
    {
        string Name { get; }
        void Start();
        void Stop();
    }
}
