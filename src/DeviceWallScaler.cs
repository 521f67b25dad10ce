/*
 * Sets X scale to screen aspect over BaseAspect; equal aspects give scale 1.
 */
using UnityEngine;

public class DeviceWallScaler : MonoBehaviour
{
	const float BaseAspect = 0.5622189f;

	void Start()
	{
		float w = Screen.width;
		float h = Screen.height;
		float aspect = w/h;
		float scale = aspect / BaseAspect;
		gameObject.transform.SetLocalScaleX(scale);
	}
}
