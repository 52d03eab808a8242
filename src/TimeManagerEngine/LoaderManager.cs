using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace TimeManagerEngine
{
	/// <summary>
	/// The Loader scene: shows the loading panel, then loads the scene chosen in Player.NextScene.
	/// </summary>
	public class LoaderManager : MonoBehaviour
	{
		private IEnumerator Start()
		{
			wqSingleWindowManager.Instance.wndManager.ShowWnd("LoadingPanel");
			yield return null;
			SceneManager.LoadScene(Player.I.NextScene);
		}
	}
}
