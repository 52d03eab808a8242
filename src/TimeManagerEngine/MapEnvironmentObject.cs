/*
 * Map decoration that comes alive once its level is reached: on start and on every MetaMapManager
 * map update it compares MaxAvailableLevel with levelNum and restarts its Animation after a random
 * 0 to 2 s delay, so objects don't play in step.
 */
using UnityEngine;
using System.Collections;

namespace TimeManagerEngine
{
	public class MapEnvironmentObject : MonoBehaviour 
	{
		public int levelNum;

		public GameObject envObject;
		public Animation anim;

		void Start () 
		{
			MetaMapManager.Instance.OnMapButtonUpdate += HandleOnMapButtonUpdate;
			HandleOnMapButtonUpdate();

			envObject.SetActive(true);
		}

		private void HandleOnMapButtonUpdate ()
		{
			if(Player.Instance.MaxAvailableLevel >= levelNum && anim != null)
			{
				StartCoroutine( EI_AnimDelay() );
			}
		}

		private IEnumerator EI_AnimDelay()
		{
			anim.Stop();
			yield return new WaitForSeconds( Random.Range(0f, 2f) );
			anim.Play();
		}
	}
}
