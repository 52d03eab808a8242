using System;
using Cyvatix.Core;

namespace Cyvatix.StoreCore
{
	public interface IConnection
	{
		event EventHandler<ResultEventArgs> ConnectResult;

		void Connect();
	}
}
