using System;

namespace Cyvatix.Core
{
	public class ResultEventArgs : EventArgs
	{
		public bool Success { get; private set; }

		public string Message { get; private set; }

		public ResultEventArgs(bool success, string message = "")
		{
			Success = success;
			Message = message;
		}
	}
}
