using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scenes: each builder makes the objects, components, fields and button wiring that the
/// scene's scripts look up.
/// </summary>
public static partial class GameHost
{
	// UserData first: its Start loads the save that the others read.
	private static void BuildBoot()
	{
		Make("UserData", null).AddComponent<UserData>();
		Make("Sound", null).AddComponent<Sound>();
		Make("AchievementCtrl", null).AddComponent<AchievementCtrl>();
		Make("BootScene", null).AddComponent<BootScene>();
	}

	/// <summary>
	/// Progress and MainMenu start active: TitleScene.Start finds the progress texts by path and
	/// reads the gem number under the menu before it hides one of them.
	/// </summary>
	private static void BuildTitle()
	{
		GameObject root = Make("TitleScene", null);
		TitleScene title = Make("Script", root.transform).AddComponent<TitleScene>();

		GameObject ball = Make("TitleBall", root.transform);
		ball.AddComponent<Animator>();

		Transform canvas = MakeCanvas("Canvas", root.transform).transform;

		GameObject progress = MakeUI("Progress", canvas);
		MakeText("Text", progress.transform);
		MakeText("Value", progress.transform);
		MakeImage("Indicator", progress.transform);

		GameObject menu = MakeUI("MainMenu", canvas);
		menu.AddComponent<Animator>();
		GameObject gemRoot = MakeUI("UserGemRoot", menu.transform);
		MakeNumber("GemNumber", gemRoot.transform, TitleNumber, 3);
		MakeButton("PlayButton", menu.transform, title.OnPlay);
		MakeButton("ShopButton", menu.transform, title.OnShop);
		MakeButton("ConfigButton", menu.transform, title.OnConfig);
		MakeButton("AchievementButton", menu.transform, title.OnAchievement);
		MakeButton("NoAdsButton", menu.transform, title.OnNoAds);
		MakeButton("AdsToGemButton", menu.transform, title.OnAdsToGem);
		MakeButton("AppAddButton", menu.transform, title.OnAppAdd);
		MakeButton("NonameButton", menu.transform, title.OnNonameButton);

		MetroAds metroAds = MakeUI("MetroAds", canvas).AddComponent<MetroAds>();
		MakeButton("CloseButton", metroAds.transform, metroAds.Close);

		Host.SetField(title, "m_ProgressRoot", progress);
		Host.SetField(title, "m_MainMenuRoot", menu);
		Host.SetField(title, "m_TitleBall", ball);
		Host.SetField(title, "m_MetroAds", metroAds);
	}

	/// <summary>
	/// Loaded additively over the title. The license view starts active and ConfigScene.Start hides
	/// it; the Android root holds the sound switch, the iOS root is hidden by the script.
	/// </summary>
	private static void BuildConfig()
	{
		GameObject root = Make("ConfigScene", null);
		ConfigScene config = Make("Script", root.transform).AddComponent<ConfigScene>();

		Transform canvas = MakeCanvas("Canvas", root.transform).transform;

		GameObject menu = MakeUI("Menu", canvas);
		MakeButton("ReturnButton", menu.transform, config.OnReturnToHome);
		MakeButton("HelpButton", menu.transform, config.OnHelp);
		MakeButton("RestoreButton", menu.transform, config.OnRestore);
		MakeButton("TokusyohouButton", menu.transform, config.OnTokusyohou);
		MakeButton("NonameButton", menu.transform, config.OnNonameButton);
		MakeButton("DbgResetButton", menu.transform, config.OnDbgReset);
		MakeButton("DbgAddGemButton", menu.transform, config.OnDbgAddGem);

		GameObject ios = MakeUI("iOS", menu.transform);
		GameObject android = MakeUI("Android", menu.transform);
		Toggle sound = MakeUI("SoundToggle", android.transform).AddComponent<Toggle>();
		sound.onValueChanged.AddListener(isOn => config.OnSoundToggle());

		GameObject license = MakeUI("License", canvas);
		MakeButton("WebPageButton", license.transform, config.OnWebPageURL);
		MakeButton("FacebookButton", license.transform, config.OnFacebookURL);

		Host.SetField(config, "m_MenuRoot", menu);
		Host.SetField(config, "m_iOSRoot", ios);
		Host.SetField(config, "m_AndroidRoot", android);
		Host.SetField(config, "m_LisenceRoot", license);
	}

	// Icon rows sit this far apart in the scroll content, five icons to a row.
	private const float IconRowHeight = 150f;
	private const float IconColumnWidth = 140f;
	private const int IconRows = 24;
	// StageSelect takes 900 of the content height as the visible part.
	private const float StageSelectViewHeight = 900f;

	/// <summary>
	/// StageIcon finds the StageSelect script at "/Script". The 120 icons are found by name:
	/// IconLineN (one-based row) holding children "1" to "5".
	/// </summary>
	private static void BuildStageSelect()
	{
		StageSelect select = Make("Script", null).AddComponent<StageSelect>();

		Transform canvas = MakeCanvas("Canvas", null).transform;

		GameObject view = MakeUI("ScrollView", canvas);
		((RectTransform)view.transform).sizeDelta = new Vector2(750f, StageSelectViewHeight);
		ScrollRect scroll = view.AddComponent<ScrollRect>();
		var content = (RectTransform)MakeUI("Content", view.transform).transform;
		content.sizeDelta = new Vector2(750f, IconRows * IconRowHeight);
		scroll.content = content;

		GameObject iconRoot = MakeUI("StageIconRoot", content);
		for(int row = 0; row < IconRows; ++row) {
			GameObject line = MakeUI("IconLine" + (row + 1), iconRoot.transform, 0f, -IconRowHeight * (row + 0.5f));
			for(int column = 0; column < 5; ++column) {
				MakeStageIcon((column + 1).ToString(), line.transform, IconColumnWidth * (column - 2));
			}
		}

		GameObject more = MakeImage("MoreImage", canvas).gameObject;
		MakeButton("BackButton", canvas, select.OnBack);
		MakeButton("ShopButton", canvas, select.OnShop);

		Host.SetField(select, "StageIconRoot", iconRoot);
		Host.SetField(select, "MoreImage", more);
		Host.SetField(select, "ScrollRectObj", scroll);
		Host.SetField(select, "ScrollContent", content);
	}

	// A stage icon: the open and the cleared faces are its buttons; the star sits on the cleared one.
	private static void MakeStageIcon(string name, Transform line, float x)
	{
		GameObject go = MakeUI(name, line, x, 0f);
		StageIcon icon = go.AddComponent<StageIcon>();

		GameObject lockObj = MakeImage("Lock", go.transform).gameObject;
		GameObject opened = MakeButton("Opened", go.transform, icon.OnPush).gameObject;
		GameObject cleared = MakeButton("Cleared", go.transform, icon.OnPush).gameObject;
		MakeImage("Star", cleared.transform);

		GameObject number = MakeUI("Number", go.transform);
		MakeNumber("1keta", number.transform, StageSelectNumber, 1);
		MakeNumber("2keta", number.transform, StageSelectNumber, 2);
		MakeNumber("3keta", number.transform, StageSelectNumber, 3);

		Image gem = MakeImage("Gem", go.transform);

		Host.SetField(icon, "LockObj", lockObj);
		Host.SetField(icon, "OpenedObj", opened);
		Host.SetField(icon, "ClearedObj", cleared);
		Host.SetField(icon, "NumberObj", number);
		Host.SetField(icon, "GemObj", gem);
	}

	// One shop item is this wide; the view shows one item and its margins, so the selected item's
	// centre sits at world x 0, where ShopScene measures the selection from.
	private const float ShopViewWidth = 256f;

	/// <summary>
	/// ShopScene fills the scroll content with one item per avatar; the scroll view snaps to them.
	/// </summary>
	private static void BuildShop()
	{
		MakeCamera();

		GameObject root = Make("ShopScene", null);
		ShopScene shop = Make("Script", root.transform).AddComponent<ShopScene>();

		Transform canvas = MakeCanvas("Canvas", root.transform).transform;

		NumImgCtrl gem = MakeNumber("UserGem", canvas, ShopNumber, 3);

		GameObject view = MakeUI("ScrollView", canvas, -ShopViewWidth * 0.5f, 0f);
		((RectTransform)view.transform).sizeDelta = new Vector2(ShopViewWidth, 300f);
		ScrollRect scroll = view.AddComponent<ScrollRect>();
		var content = (RectTransform)MakeUI("Content", view.transform).transform;
		content.sizeDelta = new Vector2(ShopViewWidth, 300f);
		scroll.content = content;
		ScrollSnapSelector snap = view.AddComponent<ScrollSnapSelector>();

		GameObject adsToGem = MakeUI("ads_to_gem_root", canvas);
		MakeButton("AdsToGemButton", adsToGem.transform, shop.OnAdsToGem);
		MakeButton("BackButton", canvas, shop.OnBackButton);
		MakeButton("PlayButton", canvas, shop.OnPlayButton);

		Host.SetField(shop, "m_UserGemInfo", gem.gameObject);
		Host.SetField(shop, "m_ScrollView", snap);
		Host.SetField(shop, "m_ContentObject", content);
	}

	/// <summary>
	/// Loaded additively over a stage. Both result layouts start active: ResultScene.Start finds
	/// their buttons by path and hides the one it does not use; the marks start hidden and the star
	/// plays its appearing state (with the star sound event) when it is shown.
	/// </summary>
	private static void BuildResult()
	{
		GameObject root = Make("ResultScene", null);
		ResultScene result = root.AddComponent<ResultScene>();

		Transform canvasBase = MakeCanvas("Canvas", root.transform).transform;
		MakeImage("base_ok", canvasBase);
		MakeImage("base_ng", canvasBase);

		Transform canvas = MakeCanvas("CanvasMain", root.transform).transform;
		MakeButton("MimicBanner", canvas, result.OnMimicBanner);

		GameObject cleared = MakeUI("ClearedRoot", canvas);
		MakeImage("ok_mark", cleared.transform).gameObject.SetActive(false);
		GameObject star = MakeImage("star_mark", cleared.transform).gameObject;
		Animator starAnim = star.AddComponent<Animator>();
		star.AddComponent<ResultStarEffectEvent>();
		Host.SetDefaultState(starAnim, "appear");
		Host.AddAnimationEvent(starAnim, "appear", "OnStarSE", 0.5f);
		star.SetActive(false);
		MakeNumber("GemNumber", MakeUI("UserGemRoot", cleared.transform).transform, ResultNumber, 3);
		GameObject clearedBars = MakeUI("info_bars_root", cleared.transform);
		MakeUI("clear_bonus_gem_root", clearedBars.transform);
		MakeUI("stage_gem_root", clearedBars.transform);
		MakeGemOffer("ads_to_gem_root", clearedBars.transform, result.OnAdsToGem, false);
		MakeGemOffer("free_gem_root", clearedBars.transform, result.OnFreeGem, true);
		GameObject clearedButtons = MakeUI("buttons", cleared.transform);
		GameObject hasShop = MakeUI("has_shop", clearedButtons.transform);
		MakeButton("RetryButton", hasShop.transform, result.OnRetry);
		MakeButton("OkButton", hasShop.transform, result.OnBack);
		MakeButton("ShareButton", hasShop.transform, result.OnShare);
		MakeButton("ShopButton", hasShop.transform, result.OnShop);
		GameObject notShop = MakeUI("not_shop", clearedButtons.transform);
		MakeButton("RetryButton", notShop.transform, result.OnRetry);
		MakeButton("OkButton", notShop.transform, result.OnBack);
		MakeButton("ShareButton", notShop.transform, result.OnShare);
		MakeButton("ReviewButton", notShop.transform, result.OnReview);

		GameObject missed = MakeUI("MissedRoot", canvas);
		MakeImage("miss_mark", missed.transform);
		MakeNumber("GemNumber", MakeUI("UserGemRoot", missed.transform).transform, ResultNumber, 3);
		GameObject missedBars = MakeUI("info_bars_root", missed.transform);
		MakeGemOffer("ads_to_gem_root", missedBars.transform, result.OnAdsToGem, false);
		MakeGemOffer("free_gem_root", missedBars.transform, result.OnFreeGem, true);
		GameObject missedButtons = MakeUI("buttons", missed.transform);
		MakeButton("RetryButton", missedButtons.transform, result.OnRetry);
		MakeButton("OkButton", missedButtons.transform, result.OnBack);
		MakeButton("SkipButton", missedButtons.transform, result.OnSkip);

		Host.SetField(result, "m_ClearedRoot", cleared);
		Host.SetField(result, "m_MissedRoot", missed);
	}

	/// <summary>
	/// A gem offer bar: its pulsing Animator on the bar, a "button" child with the push icon under
	/// "contents"; the video offer's bar has an Image the script dims, the free gem's button shows
	/// the amount with a NumImgCtrl.
	/// </summary>
	private static void MakeGemOffer(string name, Transform parent, UnityEngine.Events.UnityAction onClick, bool showsAmount)
	{
		GameObject bar = MakeUI(name, parent);
		bar.AddComponent<Animator>();
		if(!showsAmount) {
			bar.AddComponent<Image>();
		}
		Button button = MakeButton("button", bar.transform, onClick);
		if(showsAmount) {
			AddNumber(button.gameObject, ResultNumber, 2);
		}
		GameObject contents = MakeUI("contents", button.transform);
		MakeImage("push_icon", contents.transform);
	}

	/// <summary>
	/// The stage screenshot walk runs on its own, so it brings the save and the sound player that the
	/// stages use.
	/// </summary>
	private static void BuildAutoScreenShotMode()
	{
		Make("UserData", null).AddComponent<UserData>();
		Make("Sound", null).AddComponent<Sound>();
		Make("AutoScreenShot", null).AddComponent<AutoScreenShot>();
	}

	// Camera.main: one world unit is one pixel around the camera, at the screen centre.
	private static void MakeCamera()
	{
		GameObject camera = Make("Main Camera", null);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.AddComponent<Camera>();
	}
}
