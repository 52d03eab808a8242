/*
 * Base component whose subclasses build an ad wrapper from their settings.
 */
using Cyvatix.Ad.ChartboostAd;
using UnityEngine;

namespace Cyvatix
{
	public abstract class WrapperInitialiser: MonoBehaviour
	{
		public abstract AdWrapper Initialise();
	}
}
