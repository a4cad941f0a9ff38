/*
 * Forwards an animation-finished call to ancestors as GaugeAnimationFinished, requiring no
 * receiver.
 */
using UnityEngine;

public class GaugeAnimationEvent : MonoBehaviour
{
    private void AnimationFinished()
	{
		SendMessageUpwards("GaugeAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
}
