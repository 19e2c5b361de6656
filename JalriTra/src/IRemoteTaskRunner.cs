/*
 * Contract for running a task synchronously with a cancellation token and an output callback.
 */
using System;
using System.Threading;

namespace JalriTra
{
	public interface IRemoteTaskRunner
	{
		void RunTaskSync(CancellationToken token, string taskRunTemplateXml, string configXml, Action<string> onOutput);
	}
}
