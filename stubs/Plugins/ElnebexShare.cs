// Stand-in for the native share sheet, which cannot run here: the capture writes a blank image (there is no renderer) and the shared text is printed.
using UnityEngine;

public class ElnebexShare : SingletonMono<ElnebexShare>
{
	private const string CaptureFileName = "share.png";

	public bool isCaptured { get; private set; }

	public void CaptureScreenshot()
	{
		ScreenCapture.CaptureScreenshot(CaptureFileName);
		isCaptured = true;
	}

	public void Share(string text)
	{
		Debug.Log("Share: " + text);
	}

	private void Awake()
	{
		CheckAlreadyExists();
	}
}
