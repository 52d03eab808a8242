using UnityEngine;

namespace Cyvatix.Core
{
	public static class Utils
	{
		/// <summary>
		/// Уничтожает компонент. При destroyEmptyGameObject уничтожается и его объект, если на нем больше ничего нет.
		/// </summary>
		public static void DestroyComponent(Component component, bool destroyEmptyGameObject)
		{
			GameObject gameObject = component.gameObject;

			Object.Destroy(component);

			if (destroyEmptyGameObject)
			{
				foreach (Component other in gameObject.GetComponents<Component>())
				{
					if (other != component && !(other is Transform))
					{
						return;
					}
				}

				Object.Destroy(gameObject);
			}
		}
	}
}
