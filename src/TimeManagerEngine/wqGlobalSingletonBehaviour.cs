using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Singleton kept across scenes: found in the scene or created on a new object on first use.
	/// </summary>
	public class wqGlobalSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_Instance;

		public static T I
		{
			get { return Instance; }
		}

		public static T Instance
		{
			get
			{
				if(m_Instance == null)
				{
					m_Instance = FindObjectOfType<T>();
					if(m_Instance == null)
					{
						m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
					DontDestroyOnLoad(m_Instance.gameObject);
				}
				return m_Instance;
			}
		}
	}
}
