/*
 * Disposable contract for opening and closing a feed by key.
 */
using System;

namespace JalriTra
{
	public interface IWcfWorkersFeed : IDisposable
	{
		bool OpenFeed(string key);
		bool CloseFeed(string key);
	}
}
