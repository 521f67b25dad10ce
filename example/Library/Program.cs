/*
 * Runs two popup samples and then the tracking sample on two platforms. OpenPopup resets the
 * world, registers the scene builder and loads the scene, and only then finds the popup and sets
 * its text and callback, because the builder is what adds it. ShowPopup waits for the fade-in,
 * answers the popup with a tap or a click, then waits again and prints the faded-out alpha.
 * TrackerOn sets the platform before clearing the cached tracker, so the next Instance read is
 * made for that platform.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Nex8Tracking;
using UnityEngine;
using UnityEngine.UI;

// One short example of the two library parts of src/: the SimplePopup control and the bundled Nex8 tracking SDK.
public static class LibraryExample
{
	public static void Main()
	{
		// One popup with Yes and No buttons and a fade, one with no buttons and no fade, so both
		// answer paths run.
		ShowPopup(SimplePopup.Type.HasButton, 0.34f);
		ShowPopup(SimplePopup.Type.NoButton, 0f);

		Track(TrackerOn(RuntimePlatform.Android));
		Track(TrackerOn(RuntimePlatform.LinuxPlayer));
	}

	// The tracker picks its platform once per process; it is started afresh to show another platform.
	public static Tracker TrackerOn(RuntimePlatform platform)
	{
		Host.platform = platform;
		// If no private static field named instance exists, GetField returns null and SetValue
		// throws a NullReferenceException.
		typeof(Tracker).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return Tracker.Instance;
	}

	static void ShowPopup(SimplePopup.Type type, float fadeSec)
	{
		OpenPopup(type, fadeSec, answer => Console.WriteLine("popup answered: " + (int)answer + " (" + answer + ")"));
		// The half-second run gives the fade-in time before the title's alpha is read.
		Host.Run(0.5f);
		Text titleText = GameObject.Find("/Canvas/SimplePopup/parts/title").GetComponent<Text>();
		Console.WriteLine(type + " popup faded in: alpha " + titleText.color.a);
		if(type == SimplePopup.Type.HasButton) {
			// A non-null result from Tap is printed as it is; null prints "pressed".
			Console.WriteLine("tap YesButton: " + (Host.Tap(GameObject.Find("/Canvas/SimplePopup/parts/YesButton")) ?? "pressed"));
		} else {
			Console.WriteLine("mouse press");
			Host.Click();
		}
		// The longer run leaves time for the fade-out after the answer.
		Host.Run(1.5f);
		Console.WriteLine(type + " popup faded out: alpha " + titleText.color.a);
	}

	// A fresh world showing the "Popup" scene, its popup opened with a notice that answers to callback.
	public static SimplePopup OpenPopup(SimplePopup.Type type, float fadeSec, Action<SimplePopup.Answer> callback)
	{
		Host.Reset();
		RegisterPopupScene(type, fadeSec);
		Host.LoadFirstScene("Popup");
		var shown = UnityEngine.Object.FindObjectOfType<SimplePopup>();
		shown.Set("Notice", "A " + type + " popup.", callback);
		return shown;
	}

	// The "Popup" scene: a popup with the parts the control expects, on a canvas that takes taps.
	static void RegisterPopupScene(SimplePopup.Type type, float fadeSec)
	{
		// The builder is stored and runs later, during the load, so type and fadeSec are captured
		// here.
		Host.RegisterScene("Popup", () => {
			var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
			var popupObject = new GameObject("SimplePopup");
			popupObject.transform.SetParent(canvas.transform);
			var parts = new GameObject("parts", typeof(Image));
			parts.transform.SetParent(popupObject.transform);
			var title = new GameObject("title", typeof(Text));
			title.transform.SetParent(parts.transform);
			var content = new GameObject("content", typeof(Text));
			content.transform.SetParent(parts.transform);
			var popup = popupObject.AddComponent<SimplePopup>();
			if(type == SimplePopup.Type.HasButton) {
				var yes = new GameObject("YesButton", typeof(Image), typeof(Button));
				yes.transform.SetParent(parts.transform);
				yes.GetComponent<Button>().onClick.AddListener(popup.OnClick_Yes);
				var no = new GameObject("NoButton", typeof(Image), typeof(Button));
				no.transform.SetParent(parts.transform);
				no.GetComponent<Button>().onClick.AddListener(popup.OnClick_No);
			}
			// Fields are set by name, so each name must match the control's own field.
			Host.SetField(popup, "m_PartsRoot", parts);
			Host.SetField(popup, "m_TitleTextObj", title);
			Host.SetField(popup, "m_ContentTextObj", content);
			Host.SetField(popup, "m_Type", type);
			Host.SetField(popup, "m_FadeSec", fadeSec);
		});
	}

	static void Track(Tracker tracker)
	{
		Console.WriteLine("-- tracking on " + Application.platform);
		tracker.Initialize("sample-sdk-key");
		tracker.SetTrackingMode(Tracker.Mode.Debug);
		tracker.OpenedApp();
		var items = new List<Item> {
			new Item.Builder().SetCode("ball_01").SetName("Ball").SetCategory1("avatar").SetUnitPrice(100).SetQuantity(1).Build(),
			new Item.Builder().SetCode("noads").SetName("No Ads").SetCurrency("JPY").SetAmountPrice(360).Build(),
		};
		tracker.DisplayedItems(items);
		// Here 460 is the ball's 100 plus the 360 for No Ads.
		tracker.BoughtItems("order-1", 460, 0, 0, 0, items);
		Member member = new Member.Builder().SetSex(Member.Sex.Female).SetGeneration(Member.Generation.Twenties).SetAccountId("player-1").Build();
		tracker.RegisteredMember(member);
		tracker.CustomEvent("StageClear", new List<CustomParameter> { new CustomParameter("stage", "1"), new CustomParameter("result", "nice") });
	}
}
