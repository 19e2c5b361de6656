/*
 * Builds the named-pipe binding that both the worker client and the master's server use, so the
 * two sides agree. It uses transport security and sets every reader quota and message or buffer
 * size to int.MaxValue, so large template XML and results are not rejected by the default limits.
 */
using System.ServiceModel;

namespace GarvaTix.Infrastructure
{
    class NetNamedPipeBindingFactory
    {
        /// <summary>
        /// Base address only; each server appends "-" and a fresh GUID, so concurrent runs get
        /// separate pipes.
        /// </summary>
        public const string SERVICE_ADDRESS = "net.pipe://localhost/CloudStairs.Worker/Run";

        public NetNamedPipeBinding CreateBinding()
        {
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
            {
                ReaderQuotas =
                {
                    MaxStringContentLength = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxDepth = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                },
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
            };

            return binding;
        }
    }
}
