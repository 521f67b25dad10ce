/*
 * Drives the title screen as a small state machine that Update advances once per frame. On the
 * first boot of a run it walks the Setup steps, waiting in turn on purchase readiness, banner ads,
 * sign-in and achievement restore, while a percent counter climbs toward a limit that each step
 * raises. Later visits skip straight to the main menu. Button handlers first disable UI input,
 * then switch the state to load the stage select or config scene, show achievements or run a
 * no-ads purchase; entering Playable turns input back on. Start must register every state handler
 * before the first Set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleScene : MonoBehaviour
{
	/// <summary>
	/// SetProgressText writes these member names straight to the progress label, so renaming one
	/// changes the text on screen.
	/// </summary>
	private enum SetupProgress {
		checking,
		complete,
	}
	[SerializeField] private GameObject m_ProgressRoot = null;
	private Text m_ProgressText = null;
	private Text m_ProgressValue = null;
	private Image m_ProgressIndicator = null;
	/// <summary>
	/// The shown percent rises by one per Setup frame until it reaches m_ProgressLimit. Each Setup
	/// step raises that limit through 20, 40, 60, 80, 90 and 100, so the bar never runs ahead of
	/// the work actually finished.
	/// </summary>
	private int m_Progress = 0;
	private int m_ProgressLimit = 0;
	private static readonly Color SetupTextColor = new Color(170f/255, 170f/255, 170f/255);

	[SerializeField] private GameObject m_MainMenuRoot = null;
	private AnimatorEx m_MainMenuAnim = null;

	[SerializeField] private GameObject m_TitleBall = null;
	private AnimatorEx m_TitleBallAnim = null;
	[SerializeField] private MetroAds m_MetroAds = null;

	/// <summary>
	/// Index of the next message in the version-up list; each OK press advances it.
	/// </summary>
	private int m_VersionUpMessageIndex = 0;

	private enum State {
		Setup,
		Playable,
		toStageSelect,
		toAchievement,
		toConfig,
		iapProcessNoAds,
	}

	/// <summary>
	/// Each state's handler reads the step counter only through its own names, so values from
	/// different states can overlap. Setup runs in the order its transitions set, not in numeric
	/// order: Setup_PlayAnim (8) runs before Setup_Complete (7).
	/// </summary>
	private enum Step {
		Setup_Init = 0,
		Setup_Purchase = 1,
		Setup_MetroAds = 2,
		Setup_OtherAds = 3,
		Setup_Login = 4,
		Setup_RestoreAchieve = 5, 
		Setup_WaitProgress = 6,
		Setup_Complete = 7,
		Setup_PlayAnim = 8,
		Setup_HomeDisplay = 9,
		Setup_CheckNewApp = 10,
		Setup_DisplayNewApp = 11,
		Setup_NewVersionNotice = 12,

		Playable_Idle = 0,

		StageSelect_WaitExit = 0,

		Achievement_Idle = 0,

		Config_WaitExit = 0,
		Config_Nop = 1,
	}
	/// <summary>
	/// Every handler below reads this object's Step, StepTime and Is1stUpdate; Update feeds it
	/// Time.deltaTime.
	/// </summary>
	private TState<State> m_State = new TState<State>();


	private void Start()
	{
		m_ProgressText = GameObject.Find("/TitleScene/Canvas/Progress/Text").GetComponent<Text>();
		m_ProgressValue = GameObject.Find("/TitleScene/Canvas/Progress/Value").GetComponent<Text>();
		m_ProgressIndicator = GameObject.Find("/TitleScene/Canvas/Progress/Indicator").GetComponent<Image>();
		m_ProgressIndicator.enabled = false;

		m_MainMenuAnim = new AnimatorEx(m_MainMenuRoot.GetComponent<Animator>());
		m_TitleBallAnim = new AnimatorEx(m_TitleBall.GetComponent<Animator>());

		m_State.Add(State.Setup, StateSetup);
		m_State.Add(State.Playable, StatePlayable);
		m_State.Add(State.toStageSelect, StateToStageSelect);
		m_State.Add(State.toAchievement, StateToAchievement);
		m_State.Add(State.toConfig, StateToConfig);
		m_State.Add(State.iapProcessNoAds, StateIAPProcess);

		SetUserGemNumUI(m_MainMenuRoot, SingletonMono<UserData>.I().GetUserGemCount(), true);

		// isBooted is already true when the scene is entered again later in the same run, so the
		// setup sequence and its progress bar are skipped.
		if(SingletonMono<UserData>.I().isBooted) {
			m_ProgressRoot.SetActive(false);
			m_MainMenuRoot.SetActive(true);
			m_MainMenuAnim.Play("in", 1f, 0f);

			m_State.Set(State.Playable);

			if(m_MetroAds.isHidden) {
				m_MetroAds.Show();
			}
		} else {
			m_ProgressRoot.SetActive(true);
			m_MainMenuRoot.SetActive(false);

			m_State.Set(State.Setup);
			// Set only after Setup is chosen, so only the first entry into this scene runs setup.
			SingletonMono<UserData>.I().isBooted = true;
		}
		// Gives the banner manager a callback for asking whether the player owns no-ads.
		SingletonMono<BannerAdsMgr>.I().SetCheckNoAdsFunction(SingletonMono<UserData>.I().CheckNoAds);



		Resources.UnloadUnusedAssets();
	}

	private void Update()
	{
		m_State.Update(Time.deltaTime);
	}

	/// <summary>
	/// Clamps the value to 0..100. On reaching 100 it switches to the same color SetProgressText
	/// uses for "complete".
	/// </summary>
	private void SetProgressValue(int percent)
	{
		if(percent < 0) {
			percent = 0;
		}
		if(percent >= 100) {
			percent = 100;
			m_ProgressValue.color = new Color(40f/255, 201f/255, 195f/255);
		}
		m_ProgressValue.text = percent.ToString() + "%";
	}
	private void SetProgressText(SetupProgress progress)
	{
		m_ProgressText.text = progress.ToString();
		if(progress == SetupProgress.complete) {
			m_ProgressText.color = new Color(40f/255, 201f/255, 195f/255);
		} else {
			m_ProgressText.color = SetupTextColor;
		}
	}

	public void StartExitAnimation()
	{
	}
	public void StartEnterAnimation()
	{
	}

	private void LoadNextScene(string scene_name, bool additive=false)
	{
		if(additive) {
			SceneLoader.LoadAdditiveAsync(scene_name);
		} else {
			SceneLoader.LoadAsync(scene_name);
		}
	}

	private bool IsEndMenuAnimation()
	{
		return m_MainMenuAnim.isEnd;
	}

	private bool IsReadyNextScene()
	{
		if(!SceneLoader.isLoaded) {
			return false;
		}
		return true;
	}

	internal GameObject GetUserGemRoot(GameObject main_menu_root)
	{
		return main_menu_root.transform.Find("UserGemRoot").gameObject;
	}

	internal void SetUserGemNumUI(GameObject main_menu_root, uint num, bool imm=false)
	{
		GetUserGemRoot(main_menu_root).GetComponentInChildren<NumImgCtrl>().Set((int)num, imm);
	}

	/// <summary>
	/// Shows the messages one at a time: each OK callback advances the index and opens the next
	/// dialog. After the last message it clears newVersionFlag, saves, and sets Step to -1, which
	/// StateSetup's default branch turns into Playable.
	/// </summary>
	private void showVersionUpDialog(List<string> msglist){
		PlatformDialog.SetButtonLabel("OK");
		PlatformDialog.Show(
			msglist[m_VersionUpMessageIndex],
			PlatformDialog.Type.SubmitOnly,
			() => {
				m_VersionUpMessageIndex++;
				if(m_VersionUpMessageIndex >= msglist.Count){
					SingletonMono<UserData>.I().newVersionFlag = false;
					SingletonMono<UserData>.I().Save();

					m_State.Step = -1; 
				}else{
					showVersionUpDialog(msglist);					
				}
			}
		);
	}

	private void StateSetup()
	{
		// On the first Setup frame the label is set to "checking".
		if(m_State.Is1stUpdate()) {
			SetProgressText(SetupProgress.checking);
		}

		switch ((Step)m_State.Step) {
		case Step.Setup_Init:
			m_State.Step = (int)Step.Setup_Purchase;
			m_ProgressLimit = 20;
			break;
		case Step.Setup_Purchase:
			// Every wait below also gives up once StepTime passes 10, so a service that never
			// becomes ready only delays setup and never blocks it.
			if(SingletonMono<PurchaseMgr>.I().isReady || m_State.StepTime>10) {
				m_State.Step = (int)Step.Setup_MetroAds;
				m_ProgressLimit = 40;
			}
			break;
		case Step.Setup_MetroAds:
			m_State.Step = (int)Step.Setup_OtherAds;
			m_ProgressLimit = 60;
			break;
		case Step.Setup_OtherAds:
			// Goes on when a banner has loaded, when the player owns no-ads, or on timeout. In
			// every case both banners are shown and sign-in is started, which the next step waits
			// on.
			if(SingletonMono<BannerAdsMgr>.I().isLoaded || SingletonMono<UserData>.I().CheckNoAds() || m_State.StepTime>10) {
				SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerTop);
				SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
				m_State.Step = (int)Step.Setup_Login;
				SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().SignIn();
				m_ProgressLimit = 80;
			}
			break;
		case Step.Setup_Login:
			if(SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isReady || m_State.StepTime>10) {
				// Achievements are loaded and restored only for a signed-in player; otherwise
				// setup jumps straight to the last wait with the limit at 100.
				if(SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isSignin) {
					SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().LoadAchievement();
					m_State.Step = (int)Step.Setup_RestoreAchieve;
					m_ProgressLimit = 90;
				} else {
					m_State.Step = (int)Step.Setup_WaitProgress;
					m_ProgressLimit = 100;
				}
			}
			break;
		case Step.Setup_RestoreAchieve:
			if(SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isLoadedAchievement || m_State.StepTime>10) {
				SingletonMono<AchievementCtrl>.I().Restore();
				m_State.Step = (int)Step.Setup_WaitProgress;
				m_ProgressLimit = 100;
			}
			break;
		case Step.Setup_WaitProgress:
			// Waits for the counter itself to reach 100, not just the limit. This takes at least
			// one frame per remaining percent, e.g. 10 frames from 90.
			if(m_Progress >= 100) {
				Sound.player.Play("soundeffectlab__decision23");
				SetProgressText(SetupProgress.complete);
				m_State.Step = (int)Step.Setup_PlayAnim;
			}
			break;
		case Step.Setup_PlayAnim:
			// Leaves the "complete" label up for 1.5 units of step time before the title ball
			// animation starts.
			if(m_State.StepTime >= 1.5f) {
				m_ProgressRoot.SetActive(false);
				m_TitleBallAnim.Play("in", 1f, 0f);
				m_State.Step = (int)Step.Setup_Complete;
			}
			break;
		case Step.Setup_Complete:
			if(m_TitleBallAnim.isStable) {
				Sound.player.Play("amachamusic_bird", 0.65f, 1f, true, 0f, 0f);
				m_MainMenuRoot.SetActive(true);
				m_MainMenuAnim.Play("in", 1f, 0f);
				m_State.Step = (int)Step.Setup_HomeDisplay;
			}
			break;
		case Step.Setup_HomeDisplay:
			m_State.Step = (int)Step.Setup_CheckNewApp;
			break;
		case Step.Setup_CheckNewApp:
			// The extra ad is shown only to a player whose jump count is above zero.
			if(SingletonMono<UserData>.I().isRivisited){
				m_MetroAds.Show();
			}
			m_State.Step = (int)Step.Setup_DisplayNewApp;
			break;
		case Step.Setup_DisplayNewApp:
			// Waits until the extra ad is closed before any version-up notice appears.
			if(m_MetroAds.isHidden){
				if(SingletonMono<UserData>.I().newVersionFlag){
					showVersionUpDialog(TextData.Versionup2_Explain);
					m_State.Step = (int)Step.Setup_NewVersionNotice;
				}else{
					m_State.Step = -1; 
				}
			}
			break;
		// Idles while the version-up dialog chain runs; its last OK moves the step on.
		case Step.Setup_NewVersionNotice:
			break;
		// Reached through Step -1; ends setup by entering Playable.
		default:
			SetProgressText(SetupProgress.complete);
			m_State.Set(State.Playable);
			break;
		}

		// Runs after the step logic on every Setup frame, so the counter keeps climbing during
		// every wait. The label is redrawn only when the value actually changed.
		int old_val = m_Progress;
		if(m_Progress < m_ProgressLimit) {
			++m_Progress;
		}
		if(old_val != m_Progress) {
			SetProgressValue(m_Progress);
		}
	}
	private void StatePlayable()
	{
		// Undoes the input lock that every transition handler applies before leaving Playable, and
		// shows the banners again.
		if(m_State.Is1stUpdate()) {
			UISupport.SetCanvasRaycasterEnable(true);
			SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerTop);
			SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
		}
	}
	private void StateToStageSelect()
	{
		if(m_State.Is1stUpdate()) {
			// The load is started once; each later frame checks whether it has finished and then
			// switches scenes.
			LoadNextScene("StageSelect");
		}

		switch((Step)m_State.Step) {
		case Step.StageSelect_WaitExit:
			if(IsReadyNextScene()) {
				SceneLoader.TransScene();
			}
			break;
		}
	}

	private void StateToAchievement()
	{
		// Runs only on the first frame and then returns. If the player is signed in, the
		// achievement view opens; if not, a message in Japanese or English is shown, and its OK
		// returns to Playable.
		if(m_State.Is1stUpdate()) {
			if(SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isSignin) {
				SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().ShowAchievement();
			} else if(Application.systemLanguage == SystemLanguage.Japanese) {
				string msg = "GameCenterに接続されていません";
				PlatformDialog.SetButtonLabel("OK");
				PlatformDialog.Show(msg, PlatformDialog.Type.SubmitOnly, () => {
					m_State.Set(State.Playable);
				});
			} else {
				string msg = "Please login to \"GameCenter\".";
				PlatformDialog.SetButtonLabel("OK");
				PlatformDialog.Show(msg, PlatformDialog.Type.SubmitOnly, () => {
					m_State.Set(State.Playable);
				});
			}
			return;
		}

		switch((Step)m_State.Step) {
		case Step.Achievement_Idle:
			// On later frames a signed-in player is returned to Playable right away.
			if(SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isSignin) {
				m_State.Set(State.Playable);
			}
			break;
		}
	}
	private void StateToConfig()
	{
		if(m_State.Is1stUpdate()) {
			StartExitAnimation();
			// Config is loaded additively, so this scene stays loaded under it.
			LoadNextScene("Config", true);
		}

		switch((Step)m_State.Step) {
		case Step.Config_WaitExit:
			if(IsReadyNextScene()) {
				SceneLoader.TransScene();
				m_State.Step = (int)Step.Config_Nop;
			}
			break;
		default:
		case Step.Config_Nop:
			// Once the Config scene is no longer valid (i.e. it has been unloaded), the title goes
			// back to Playable. Any unknown step also ends up here.
			if(!SceneManager.GetSceneByName("Config").IsValid()) {
				m_State.Set(State.Playable);
			}
			break;
		}
	}

	/// <summary>
	/// Yields one frame at a time while the purchase is running. When it finishes, whatever the
	/// outcome, input is re-enabled and the state goes back to Playable.
	/// </summary>
	private IEnumerator coroutine_IAPProcess()
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		SingletonMono<PurchaseMgr>.I().Purchase(PurchaseMgr.ItemName.NoAds);
		while(SingletonMono<PurchaseMgr>.I().isPurchasing) {
			yield return 0;
		}
		Debug.Log("IAP Process through.");
		UISupport.SetCanvasRaycasterEnable(true);
		m_State.Set(State.Playable);
	}
	private void StateIAPProcess()
	{
		// The coroutine is started only on the first frame, so it runs once per entry into this
		// state.
		if(m_State.Is1stUpdate()) {
			UISupport.SetCanvasRaycasterEnable(false);

			StartCoroutine(coroutine_IAPProcess());
		}
	}

	public void OnPlay()
	{
		Sound.player.Play("soundeffectlab__decision23");
		// Input stays off until the next Playable entry, so a second tap cannot start another
		// transition.
		UISupport.SetCanvasRaycasterEnable(false);
		m_State.Set(State.toStageSelect);
	}
	public void OnConfig()
	{
		Sound.player.Play("click1");
		UISupport.SetCanvasRaycasterEnable(false);
		m_State.Set(State.toConfig);
	}
	public void OnAchievement()
	{
		Sound.player.Play("click1");
		UISupport.SetCanvasRaycasterEnable(false);
		m_State.Set(State.toAchievement);
	}
	public void OnAdsToGem()
	{
		Sound.player.Play("click1");
	}

	public void OnAppAdd()
	{
		Sound.player.Play("click1");
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("ListPage", 1);
		ElnebexAnalytics.CustomEvent("MetroApp", param);
		URLSupport.JumpToArtistPage();
	}
	public void OnShop()
	{
		Sound.player.Play("click1");
		UISupport.SetCanvasRaycasterEnable(false);
		// Bypasses the state machine and hands the transition to SceneLoader directly.
		SceneLoader.LoadAsyncTransitionImmediately("Shop");
	}

	public void OnNoAds()
	{
		Sound.player.Play("click1");
		// Input is locked by StateIAPProcess, not here.
		m_State.Set(State.iapProcessNoAds);
	}

	public void OnNonameButton()
	{
		Sound.player.Play("click1");
	}
}
