using UnityEngine;

namespace Cyvatix.Core
{
	/// <summary>
	/// Компонент T, найденный в сцене или созданный на новом объекте, который сохраняется между сценами.
	/// </summary>
	public static class SingletonComponent<T> where T : Component
	{
		private static T m_instance;

		public static T Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = Object.FindObjectOfType<T>();
				}

				if (m_instance == null)
				{
					GameObject gameObject = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(gameObject);
					m_instance = gameObject.AddComponent<T>();
				}

				return m_instance;
			}
		}
	}
}
