/*
 * Contract for deciding, from a set of errors, whether to throw.
 */
using System;
using System.Collections.Generic;

namespace TeldaTec.Domain.Worker.ErrorHandling
{
    public interface IWorkerErrorPolicy
    {
        void ThrowIfRequired(IEnumerable<Exception> errors);
    }
}
