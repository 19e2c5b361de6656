/*
 * Throws at most one exception for a batch of worker errors: nothing for null or empty input, the
 * error itself when there is exactly one, and otherwise an AggregateException whose message joins
 * every error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaltaNorRuntime.Domain;

namespace TeldaTec.Domain.Worker.ErrorHandling
{
    public class WorkerErrorDefaultEscalationPolicy : IWorkerErrorPolicy
    {

        public void ThrowIfRequired(IEnumerable<Exception> errors)
        {
            if (errors == null)
                return;

            // Count() walks the sequence on each call, so a lazy source may be enumerated several
            // times.
            if (errors.Count() == 1)
                throw errors.First();

            if (errors.Count() > 0)
                throw new AggregateException(
                    String.Format("Worker experienced {0} errors while processing: {1}", errors.Count(),string.Join(",",errors.Select(e=>e.Message).ToArray())),
                    errors);
        }
    }
}
