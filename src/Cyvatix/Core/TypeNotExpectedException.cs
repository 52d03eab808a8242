using System;

namespace Cyvatix.Core
{
	public class TypeNotExpectedException : Exception
	{
		public TypeNotExpectedException(string message) : base(message)
		{
		}
	}
}
