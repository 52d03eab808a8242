using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Singleton of one scene: the instance is set in Awake and cleared when it is destroyed.
	/// </summary>
	public class wqLocalSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_Instance;

		public static T I
		{
			get { return m_Instance; }
		}

		public static T Instance
		{
			get { return m_Instance; }
		}

		public static bool Inited
		{
			get { return m_Instance != null; }
		}

		protected virtual void Awake()
		{
			m_Instance = this as T;
		}

		public virtual void OnDestroy()
		{
			if(m_Instance == this)
			{
				m_Instance = null;
			}
		}
	}
}
