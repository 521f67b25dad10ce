/*
 * Sets X scale once at Start to screen width/height over BaseImageAspect; wider screens give scale
 * above 1.
 */
using UnityEngine;

public class ImageWidthScaler : MonoBehaviour
{
	const float BaseImageAspect = 0.5622189f;

	SpriteRenderer bg;
	Vector2 Offset;

	// Use this for initialization
	void Start()
	{
	    bg = gameObject.GetComponent<SpriteRenderer>();

		float w = Screen.width;
		float h = Screen.height;
		float aspect = w/h;
		float scale = aspect / BaseImageAspect;
		gameObject.transform.SetLocalScaleX(scale);
	}
}
