/*
 * Drifts a cloud sprite to the right at a speed set by index: 1 gives 30, 2 gives 50, 3 gives 70,
 * 4 gives 90, and any other value gives 30 units per guiDTime. Once x reaches 2000 it restarts at
 * a random point on the left, higher up when index is 3 or more.
 */
using UnityEngine;

namespace TimeManagerEngine
{
	public class SkyCloud : MonoBehaviour 
	{
		public tk2dSpriteCollectionData cloudAtlas;
		public tk2dBaseSprite cloudSprite;

		public int index = 1;
		private Vector3 pos = Vector3.zero;
		private float speed;

		// Use this for initialization
		void Start () 
		{
			pos = transform.position;
			// The first Init keeps the position set in the scene and only sets the speed.
			Init(false);
		}

		public void Init(bool isChangePos = true)
		{
			speed = 30f;
			if(index == 2) speed = 50f;
			else if(index == 3) speed = 70f;
			else if(index == 4) speed = 90f;

			if(!isChangePos) return;

			pos.x = Random.Range(-1700f, -3700f);

			if(index < 3) pos.y = Random.Range(220f,420f);
			else pos.y = Random.Range(450f, 650f);
		}

		// Update is called once per frame
		void Update () 
		{
			pos.x += speed * AppTimer.Instance.guiDTime;
			transform.position = pos;

			if(pos.x >= 2000)
			{
				Init();
			}
		}
	}
}
