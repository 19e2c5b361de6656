/*
 * Contract for a disposable service with Start and Stop that raises OnOutput with string output.
 */
using System;

namespace TeldaTec.ApplicationServices
{
    internal interface IExternalService:IDisposable
    {
        void Start();
        void Stop();
        event Action<string> OnOutput;
    }
}
