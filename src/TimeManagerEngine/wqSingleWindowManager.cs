using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// The scene's window manager, reachable from any script of the scene.
	/// </summary>
	public class wqSingleWindowManager : wqLocalSingletonBehaviour<wqSingleWindowManager>
	{
		public wqWindowManager wndManager;
	}
}
