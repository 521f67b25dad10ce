/*
 * Runs the stage selection screen. Start refreshes user data, fills each icon from save data,
 * registers a four-state machine, scrolls to the last selected stage and frees unused assets.
 * Update ticks the machine and shows or hides the more-to-see image by scroll position. A press
 * arrives through OnStageIconPush, which stores the index and enters Confirm. Confirm passes
 * straight to toGameScene, which loads the stage's scene and, once it is loaded, records the
 * chosen stage and switches scenes. OnBack and OnShop leave for other scenes instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour {
	/// <summary>アイコンのキャラの数（横側）</summary>
	readonly int ICON_COLUMN_NUM = 5;
	/// <summary>アイコンのキャラの数（縦側）</summary>
	readonly int ICON_ROW_NUM = 6;

	/// <summary>アイコンのルート</summary>
	[SerializeField]
	private GameObject StageIconRoot = null;

	/// <summary>もっと見るの画像</summary>
	[SerializeField]
	private GameObject MoreImage;

	/// <summary>スクロールさせるオブジェクト</summary>
	[SerializeField]
	private ScrollRect ScrollRectObj = null;
	/// <summary>スクロールさせるオブジェクトの大きさ</summary>
	[SerializeField]
	private RectTransform ScrollContent = null;

	/// <summary>Vスクロールマージン</summary>
	float m_VScrollMergin;


	enum State {
		Setup = 0,		// 初期化
		Idle = 1,		// アイドル
		Confirm = 2,	// 確認
		toGameScene = 3	// ゲームシーンへ
	}

	private TState<State> m_State = new TState<State>();
	/// <summary>
	/// Stays -1 until OnStageIconPush stores the pressed index, which StateToGameScene reads to
	/// pick the scene and record the chosen stage.
	/// </summary>
	private int m_PushedStageIndex = -1;

	/// <summary>このシーンに表示されるステージの先頭インデックス</summary>
	private int stageTopIndex {
		get { return 0; }
	}

	// Use this for initialization
	void Start() {
		SingletonMono<UserData>.I().UpdateData_DayByDay();

		SetupStageIcon();

		m_State.Add(State.Setup, StateSetup);
		m_State.Add(State.Idle, StateIdle);
		m_State.Add(State.Confirm, StateConfirm);
		m_State.Add(State.toGameScene, StateToGameScene);

		m_State.Set(State.Setup);

		if(Sound.player.IsPlaying("amachamusic_bird") == false)
			Sound.player.Play( "amachamusic_bird", 0.65f, 1.0f, true );


		//------------------------------
		//最後に挑戦したステージを画面中央付近に持ってくる
		float baseHeight = 900.0f;
		int lastStageNo = SingletonMono<UserData>.I().GetLastSelectedStageIdx();
		// A negative stored index is treated as stage 0. The icon lookup must succeed, because a
		// null result fails on the next line.
		if(lastStageNo < 0) { lastStageNo = 0; }
		StageIcon icon = FindStageIcon(lastStageNo);
		float iconPosY = icon.transform.position.y;

		// Maps the icon's world Y to a scroll position where 1 is the top. With a content height
		// of 2900 and an icon Y of -500, value is 500 / 2000 = 0.25 and v is 0.75, then clamped to
		// 0..1.
		float value = -iconPosY / (ScrollContent.sizeDelta.y - baseHeight);
		float v = 1.0f - value;

		v = ExtendFloat.Clamp(v, 0.0f, 1.0f);
		ScrollRectObj.verticalNormalizedPosition = v;

		//------------------------------
		//ページ最下部まできたかどうか調べるときのマージン
		int iconLineNum = 24;
		// One of 24 icon lines is about 0.0417 of the scroll range, so the margin is 1.5 lines,
		// 0.0625.
		float unit = 1.0f / iconLineNum;
		m_VScrollMergin = unit + unit * 0.5f;


		//アセットの破棄等して少しでもメモリ消費を抑えておく
		//UnloadUnusedAssetsを呼ぶと直前にGCの実施が必須らしい（ドキュメントにはいまいち情報が載ってなかった）
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	// Update is called once per frame
	void Update() {
		m_State.Update(Time.deltaTime);

		//もっと見るの画像を表示するかどうかを制御
		if(MoreImage.activeSelf) {
			// Hides the image near the bottom, at 0.01 or less, and shows it again only above the
			// wider margin. The gap keeps small movement around one threshold from toggling it
			// every frame.
			if(ScrollRectObj.verticalNormalizedPosition <= 0.01f) {
				MoreImage.SetActive(false);
			}
		} else {
			if(ScrollRectObj.verticalNormalizedPosition > m_VScrollMergin) {
				MoreImage.SetActive(true);
			}
		}
	}

	void StateSetup() {
		// The first update only shows the banners and returns, so Idle starts on the following
		// update.
		if(m_State.Is1stUpdate()) {

			// 広告表示
			SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerTop);
			SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
			return;
		}

		//ステップをアイドル状態に移行
		m_State.Set(State.Idle);
	}

	void StateIdle() {
		//待つ
	}

	void StateConfirm() {
		if(m_State.Is1stUpdate()) {
		}

		//ステップを進める
		m_State.Set(State.toGameScene);
	}

	void StateToGameScene() {
		// Loading starts once, on the state's first update. Step 0 then polls every frame until
		// the scene is loaded, and Step++ moves to a step with no case, so the transition runs
		// only once.
		if(m_State.Is1stUpdate()) {
			//次回の初期化処理の分も含めて時間を要することが多いので先に読み込みだけ済ませておく
			string tSceneFile = StageFileTable.GetSceneFile(m_PushedStageIndex);
			SceneLoader.LoadAsync(tSceneFile);
		}

		switch(m_State.Step) {
			case 0:
				//初期化処理が終わってからアニメーション開始する
				if(SceneLoader.isLoaded) {
					//✕ボタンを押してこのシーンを抜けるとたまに演出周りが止まらないので明示的に呼び出す
					Sound.player.Stop("amachamusic_bird", 0.33f);

					//プレイするステージを決定
					SingletonMono<UserData>.I().stage.stageIdx = m_PushedStageIndex;
					Debug.Log("m_PushedStageIndex:" + m_PushedStageIndex);

					SceneLoader.TransScene();

					//広告非表示
					SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerTop);
					SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerBottom);

					m_State.Step++;
				}
				break;
		}
	}

	/// <summary>
	/// ステージアイコンを設定する
	/// </summary>
	void SetupStageIcon() {
		UserData.SaveData savedata = UserData.savedata;

		int top_stage = this.stageTopIndex;
		// Covers 5 x 6 x 4 = 120 icons from index 0. The loop stops early at the first icon that
		// cannot be found, and save data must have an entry for each icon reached.
		int last_stage = top_stage + ICON_COLUMN_NUM * ICON_ROW_NUM * 4;

		for(int i = top_stage; i < last_stage; i++) {
			StageIcon icon = this.FindStageIcon(i);

			if(icon == null) {
				Debug.Log("nullllllllllllll");
				break;
			}


			icon.SetStageIndex(i);

			UserData.StageData data = savedata.stageData[i];

			bool opened = data.unlocked;
			bool cleared = data.cleared;
			bool star = data.nice;
			bool exists = SingletonMono<UserData>.I().existsStageGem(i);

			icon.SetupIcon(opened, cleared, star, exists);


			if(i >= last_stage) {
				break;
			}
		}
	}

	public StageIcon FindStageIcon(int index) {
		while(index >= UserData.STAGE_PAGE_ICON_NUM)
			index -= UserData.STAGE_PAGE_ICON_NUM;


		int lineNo = (index / ICON_COLUMN_NUM) + 1;
		string lineLabel = "IconLine" + lineNo;
		Transform line = StageIconRoot.transform.FindChild(lineLabel);

		if(line == null) {
			return null;
		}

		int iconNo = (index % ICON_COLUMN_NUM) + 1;
		string iconLabel = "" + iconNo;
		Transform icon = line.FindChild(iconLabel);

		if(icon == null) {
			return null;
		}

		return icon.gameObject.GetComponent<StageIcon>();
	}

	/// <summary>
	/// ステージアイコンが押されたとき
	/// </summary>
	public void OnStageIconPush(int stage) {
		UISupport.SetCanvasRaycasterEnable(false);

		m_PushedStageIndex = stage;
		UserData.StageData data = UserData.savedata.stageData[stage];
		// The analytics event is sent only when the pressed stage was already cleared, with the
		// stage index as its parameter.
		if(data.cleared == true) {
			string strEventName = "Stage";
			Dictionary<string, object> eventParam = new Dictionary<string, object>();
			eventParam.Add("Revisit", stage);
			ElnebexAnalytics.CustomEvent(strEventName, eventParam);
		}

		// Saved before the state change. Start reads it on the next visit to scroll to this stage,
		// and SetupIcon reads it to tint that icon.
		SingletonMono<UserData>.I().SetLastSelectedStageIdx(stage);

		m_State.Set(State.Confirm);
	}

	/// <summary>戻るボタン</summary>
	public void OnBack() {
		UISupport.SetCanvasRaycasterEnable(false);

		Sound.player.Play( "click1", 1.0f, 1.0f );

		SceneLoader.LoadAsyncTransitionImmediately( "Title" );
	}

	/// <summary>ショップボタンが押されたとき</summary>
	public void OnShop() {
		UISupport.SetCanvasRaycasterEnable( false );

		Sound.player.Play( "click1", 1.0f, 1.0f );

		SceneLoader.LoadAsyncTransitionImmediately( "Shop" );
	}
}
