using System;
using System.Collections;
using System.Collections.Generic;
using Cyvatix.Core;
using UnityEngine;

namespace Cyvatix.Tools
{
	/// <summary>
	/// Static facade over the CoroutineManagerImpl singleton component that lets any code start,
	/// query and stop coroutines, either by handle or by name. Every member forwards to the
	/// instance returned by SingletonComponent on each call, and named launches accept an optional
	/// completion action.
	/// </summary>
	public static class CoroutineManager 
	{
		private static CoroutineManagerImpl Implementation
		{
			get
			{
				return SingletonComponent<CoroutineManagerImpl>.Instance;
			}
		}
		
		public static bool IsCoroutineLaunched(Coroutine coroutine)
		{
			return Implementation.IsCoroutineLaunched(coroutine);
		}
		
		public static bool IsCoroutineLaunched(string name)
		{
			return Implementation.IsCoroutineLaunched(name);
		}

		public static Coroutine LaunchCoroutine(IEnumerator routine)
		{
			return Implementation.LaunchCoroutine(routine);
		}

		public static Coroutine LaunchCoroutine(string name, IEnumerator routine, Action onCompleteAction = null)
		{
			return Implementation.LaunchCoroutine(name, routine, onCompleteAction);
		}
		
		public static void TerminateCoroutine(Coroutine coroutine)
		{
			Implementation.TerminateCoroutine(coroutine);
		}
		
		public static void TerminateCoroutine(string name)
		{
			Implementation.TerminateCoroutine(name);
		}
	}
}
