using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// GUI time: the frame's time, whatever the time scale.
	/// </summary>
	public class AppTimer : wqGlobalSingletonBehaviour<AppTimer>
	{
		public float guiDTime
		{
			get { return Time.unscaledDeltaTime; }
		}
	}
}
