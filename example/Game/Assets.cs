using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's side of the game: what Unity's scene files, prefabs and asset folders would hold.
/// This file registers everything and holds the prefabs, the placeholder assets and the small
/// makers the scene builders share.
/// </summary>
public static partial class GameHost
{
	// Every sound name the scripts play; SoundPlayer loads the "Sound" folder by name.
	private static readonly string[] SoundNames = {
		"click1", "kira", "amachamusic_bird", "maou_boom", "onjin_wareru", "kouka-on-lab__money-drop1",
		"kurage_kosho__button56", "se_maoudamashii_onepoint09", "senses-circuit__loop_41",
		"soundeffectlab__decision23", "soundeffectlab__decision24",
	};

	// The NumImgCtrl resource paths; each holds the digit sprites "number_0" to "number_9".
	private const string TitleNumber = "Title/number";
	private const string StageSelectNumber = "StageSelect/number";
	private const string StageNumber = "Stage/number";
	private const string ResultNumber = "Result/number";
	private const string ShopNumber = "Shop/number";

	private static readonly List<string> m_SceneNames = new List<string>();

	/// <summary>
	/// The names of every registered scene, in the order they were registered.
	/// </summary>
	public static IList<string> sceneNames {
		get { return m_SceneNames.AsReadOnly(); }
	}

	/// <summary>
	/// Registers every scene, prefab and placeholder asset the scripts load. Safe to call again
	/// (each registration replaces the one before).
	/// </summary>
	public static void Register()
	{
		m_SceneNames.Clear();
		AddScene("Boot", BuildBoot);
		AddScene("Title", BuildTitle);
		AddScene("Config", BuildConfig);
		AddScene("StageSelect", BuildStageSelect);
		AddScene("Shop", BuildShop);
		AddScene("Result", BuildResult);
		AddScene("AutoScreenShotMode", BuildAutoScreenShotMode);
		for(int i = 0; i < StageFileTable.stageNum; ++i) {
			AddScene(StageFileTable.GetSceneFile(i), BuildStage);
		}

		RegisterAssets();
		RegisterPrefabs();
	}

	/// <summary>
	/// Loads the first scene and runs its first frame. The scenes after Boot use the objects Boot
	/// keeps across loads (the save, the sound player, the achievements), so a start at any other
	/// scene but the screenshot walk makes those first, as a booted game would have them.
	/// </summary>
	public static void LoadFirstScene(string scene)
	{
		if(scene != "Boot" && scene != "AutoScreenShotMode") {
			MakeResident<UserData>();
			MakeResident<Sound>();
			MakeResident<AchievementCtrl>();
		}
		Host.LoadFirstScene(scene);
	}

	private static void MakeResident<T>() where T : MonoBehaviour
	{
		var go = new GameObject(typeof(T).Name);
		Object.DontDestroyOnLoad(go);
		go.AddComponent<T>();
	}

	private static void AddScene(string name, System.Action build)
	{
		m_SceneNames.Add(name);
		Host.RegisterScene(name, build);
	}

	private static void RegisterAssets()
	{
		foreach(string name in SoundNames) {
			Host.RegisterAsset("Sound/" + name, new AudioClip(name));
		}

		foreach(string path in new string[] { TitleNumber, StageSelectNumber, StageNumber, ResultNumber, ShopNumber }) {
			for(int digit = 0; digit < 10; ++digit) {
				Host.RegisterAsset(path + "/number_" + digit, new Sprite("number_" + digit));
			}
		}

		// One lock icon per price kind of the item list, named by the suffix ShopScene reads. The
		// free kind (none) has none: its only avatar, 0, is always owned.
		var lockKeys = new List<string>();
		foreach(AvatarInfo.ItemData item in AvatarInfo.ItemList.Values) {
			string key;
			switch(item.price) {
			case AvatarInfo.Price.none:
				continue;
			case AvatarInfo.Price.facebookLike:
				key = "fb";
				break;
			case AvatarInfo.Price.storeJump:
				key = "store";
				break;
			default:
				key = ((int)item.price).ToString();
				break;
			}
			if(!lockKeys.Contains(key)) {
				lockKeys.Add(key);
				string name = "PlayerShop_00_" + key;
				Host.RegisterAsset("PlayerShop/PlayerShop_00/" + name, new Sprite(name));
			}
		}

		// The avatar art: the shop picture and the ball in the stage.
		foreach(AvatarInfo.ItemData item in AvatarInfo.ItemList.Values) {
			Host.RegisterAsset("PlayerShop/avatar/" + item.sprite, new Sprite(item.sprite));
			Host.RegisterAsset("Stage/Ball/avatar/" + item.sprite4stg, new Sprite(item.sprite4stg));
		}
	}

	private static void RegisterPrefabs()
	{
		Host.RegisterPrefab("Stage/parts/gem", () => MakeGem("gem", null));
		Host.RegisterPrefab("Stage/Ball/Particle_miss", () => MakeParticle("Particle_miss"));
		Host.RegisterPrefab("Stage/Ball/Particle_clear", () => MakeParticle("Particle_clear"));
		Host.RegisterPrefab("Stage/parts/movingbox", MakeMovingBox);
		Host.RegisterPrefab("PlayerShop/shopitem", MakeShopItem);
	}

	//-- prefabs

	private static GameObject MakeGem(string name, Transform parent)
	{
		GameObject gem = Make(name, parent);
		gem.tag = "Gem";
		gem.AddComponent<parts_gem>();
		CircleCollider2D trigger = gem.AddComponent<CircleCollider2D>();
		trigger.radius = 20f;
		trigger.isTrigger = true;
		return gem;
	}

	// ParticleSystem first: ParticleAutoDestroy reads it in its Awake.
	private static GameObject MakeParticle(string name)
	{
		GameObject particle = Make(name, null);
		particle.AddComponent<ParticleSystem>();
		particle.AddComponent<ParticleAutoDestroy>();
		return particle;
	}

	private static GameObject MakeMovingBox()
	{
		GameObject box = Make("movingbox", null);
		box.tag = "Bar";
		box.layer = LayerMask.NameToLayer("stage_parts");
		box.AddComponent<parts_movingbox>();
		box.GetComponent<PolygonCollider2D>().points = BoxPoints(30f, 30f);
		box.AddComponent<Rigidbody2D>();
		return box;
	}

	// The button goes on the item itself; ShopScene adds its listener.
	private static GameObject MakeShopItem()
	{
		GameObject item = MakeUI("shopitem", null);
		item.AddComponent<ShopItem>();
		item.AddComponent<Button>();
		GameObject scaler = MakeUI("scaler", item.transform);
		MakeImage("image", scaler.transform);
		MakeImage("lock", scaler.transform);
		MakeImage("you", scaler.transform);
		return item;
	}

	//-- makers

	private static GameObject Make(string name, Transform parent, float x = 0f, float y = 0f)
	{
		var go = new GameObject(name);
		if(parent != null) {
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	// A UI object: every object under a Canvas has a RectTransform.
	private static GameObject MakeUI(string name, Transform parent, float x = 0f, float y = 0f)
	{
		GameObject go = Make(name, parent, x, y);
		go.AddComponent<RectTransform>();
		return go;
	}

	// UISupport turns input on and off through every Canvas's GraphicRaycaster.
	private static GameObject MakeCanvas(string name, Transform parent)
	{
		GameObject canvas = MakeUI(name, parent);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		return canvas;
	}

	private static Button MakeButton(string name, Transform parent, UnityAction onClick)
	{
		Button button = MakeUI(name, parent).AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	private static Image MakeImage(string name, Transform parent)
	{
		return MakeUI(name, parent).AddComponent<Image>();
	}

	private static Text MakeText(string name, Transform parent)
	{
		return MakeUI(name, parent).AddComponent<Text>();
	}

	/// <summary>
	/// A NumImgCtrl with one Image child per digit, ones place first as it expects. The resource
	/// path is set here, before its Awake loads the sprites.
	/// </summary>
	private static NumImgCtrl MakeNumber(string name, Transform parent, string resourcePath, int digits)
	{
		GameObject go = MakeUI(name, parent);
		AddNumber(go, resourcePath, digits);
		return go.GetComponent<NumImgCtrl>();
	}

	private static NumImgCtrl AddNumber(GameObject go, string resourcePath, int digits)
	{
		NumImgCtrl number = go.AddComponent<NumImgCtrl>();
		number.m_ResourcePath = resourcePath;
		number.m_NumObjects = new List<GameObject>();
		for(int i = 0; i < digits; ++i) {
			number.m_NumObjects.Add(MakeImage("digit" + i, go.transform).gameObject);
		}
		return number;
	}

	// A box of that size centred on the object, as a PolygonCollider2D's points.
	private static Vector2[] BoxPoints(float width, float height)
	{
		float x = width * 0.5f;
		float y = height * 0.5f;
		return new Vector2[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
	}
}
