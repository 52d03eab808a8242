using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Build settings set in the inspector.
	/// </summary>
	public class ProjectSettings : wqGlobalSingletonBehaviour<ProjectSettings>
	{
		public bool isMPC_build;
		public bool isTrophiesEnabled;
		public bool showLocalizedGameName;
	}
}
