/*
 * Turns UI input on or off by enabling or disabling the GraphicRaycaster on every Canvas, or on
 * one Canvas found under a given root path.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISupport
{
	public static void SetCanvasRaycasterEnable(bool enable)
	{
		Canvas[] canvases = Object.FindObjectsOfType<Canvas>();
		foreach(Canvas canvas in canvases) {
			canvas.GetComponent<GraphicRaycaster>().enabled = enable;
		}
	}
	public static void SetCanvasRaycasterEnable(string parent_path, bool enable)
	{
		GameObject.Find("/" + parent_path + "/Canvas").GetComponent<GraphicRaycaster>().enabled = enable;
	}
}
