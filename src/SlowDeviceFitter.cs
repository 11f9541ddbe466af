/*
 * In Awake, sets the local scale to scaleToFit when MainLevelProvider.IsSDDevice returns true.
 */
using UnityEngine;

public class SlowDeviceFitter : MonoBehaviour
{
	public Vector3 scaleToFit = Vector3.one;
	void Awake ()
	{
		if (MainLevelProvider.IsSDDevice())
		{
			transform.localScale = scaleToFit;
		}
	}
}
