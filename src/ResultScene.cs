/*
 * Runs the result screen shown after a stage ends. Start picks the cleared or missed layout and
 * grants stage gems. It also decides whether an interstitial, a rewarded video offer or a free gem
 * offer appears, places the visible info bars and saves. Each frame a two-state machine runs: the
 * Ads state shows an interstitial and waits for it to close, and the Main state reveals the
 * canvases, shows banners and then re-enables the menu buttons. Most button handlers do nothing
 * until Main is set. The video callback and the free gem handler add gems and refresh the counter
 * on whichever root is active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

// リザルトシーン管理
public class ResultScene : MonoBehaviour
{
    /// <summary>
    /// Root of the cleared layout. Start deactivates it on a miss, so later code reads its
    /// activeSelf to learn which layout is live.
    /// </summary>
    [SerializeField]
    GameObject m_ClearedRoot;

    /// <summary>
    /// Root of the missed layout. Start deactivates it on a clear, so it and m_ClearedRoot are
    /// never both active after Start.
    /// </summary>
    [SerializeField]
    GameObject m_MissedRoot;

	/// <summary>
	/// Found by path in Start. It is hidden together with m_CanvasBase while an interstitial plays,
	/// and StateMain step 0 shows both again.
	/// </summary>
	GameObject m_CanvasMain;
    /// <summary>
    /// Holds the base_ok and base_ng children; Start hides the one that does not match the outcome.
    /// </summary>
    GameObject m_CanvasBase;

    GameObject m_Buttons_NotShopRoot;
    GameObject m_Buttons_HasShopRoot;
    /// <summary>
    /// Button group toggled by SetMenuButtonDisplay. On a miss it is the missed layout's buttons;
    /// on a clear it is whichever of has_shop or not_shop stays active.
    /// </summary>
    GameObject m_Buttons_Ctrl;

    /// <summary>
    /// Update forwards to StateAds or StateMain through this. Handlers check that it is in Main so
    /// input is ignored while an ad is showing.
    /// </summary>
    TState<State> m_State = new TState<State>();
    AnimatorEx m_Anim;
    VideoAdsDispatcher m_VideoAds;

    /// <summary>
    /// Set once in Start by CheckAdsDisplayTiming. Any value other than None also turns on the free
    /// gem offer through CheckFreeGemDisplayTiming.
    /// </summary>
    AdsTiming m_AdsTiming = AdsTiming.None;

    enum AdsTiming
    {
        None,
        /// <summary>
        /// Chosen when ads_score reaches its threshold and an interstitial is loaded. Start then
        /// resets both ads_score and play_count4free_gem.
        /// </summary>
        IntersticialPicture,
        /// <summary>
        /// Chosen when play_count4free_gem reaches its threshold. Start resets only that counter.
        /// </summary>
        IntersticialPicture2,
    }

    enum State
    {
        Ads,
        Main,
    }

    /// <summary>
    /// Gems OnFreeGem grants: 3 on Japanese systems and 5 otherwise. It becomes
    /// Result_HasNoAdsGemCount on the no-ads path and 0 when the free gem bar is hidden.
    /// </summary>
    int FreeGemNum = 0;
    /// <summary>
    /// Set whenever a free gem button is shown. Start then hides the menu buttons, and StateMain
    /// step 1 waits a second before showing them again.
    /// </summary>
    internal bool m_IsDisplayNoAdsFreeGem;

    #region UIレイアウト定義

    /// <summary>
    /// X positions for one, two or three visible info bars, centred on 0. The Adjust methods hand
    /// them out in the order they test the bars and use only x.
    /// </summary>
    readonly List<UnityEngine.Vector2> InfoPositions3 = new List<UnityEngine.Vector2>(){
        new UnityEngine.Vector2(-240, -165), new UnityEngine.Vector2(0, -165), new UnityEngine.Vector2(240, -165)
    };
    readonly List<UnityEngine.Vector2> InfoPositions2 = new List<UnityEngine.Vector2>(){
        new UnityEngine.Vector2(-150, -165), new UnityEngine.Vector2(150, -165)
    };
    readonly List<UnityEngine.Vector2> InfoPositions1 = new List<UnityEngine.Vector2>(){
        new UnityEngine.Vector2(0, -165)
    };

    #endregion

    #region バナー広告・静止画広告の表示タイミング判定

    /// <summary>
    /// Checks in priority order, so the play-count trigger wins even when ads_score is also high.
    /// For example, a non-Japanese player with play_count4free_gem 10 and ads_score 9 gets
    /// IntersticialPicture2. IntersticialPicture also needs a network connection, a booted app and
    /// a loaded interstitial.
    /// </summary>
    AdsTiming CheckAdsDisplayTiming()
    {
        // 5回に一回は秒殺回数がリセットされるので、無視
        bool is_skip_5 = (UserData.savedata.continuous_miss % 5) == 0 && SingletonMono<UserData>.I().stage.miss;

        // On a missed stage any multiple of 5 consecutive misses returns None, including 0. For
        // example, 10 misses in a row gives None while 11 goes on to the thresholds.
        if(is_skip_5)
        {
            return AdsTiming.None;
        }

        int score = 5;
        int play_count = 10;
        
        // 日本語以外の環境の場合
        if(Application.systemLanguage != SystemLanguage.Japanese)
        {
            score = 8;
            play_count = 10;
        }

        // This path does not check the network or a loaded interstitial. StateAds checks the
        // loaded state itself and falls back to Main if none is ready.
        if (UserData.savedata.play_count4free_gem >= play_count)
		{
			return AdsTiming.IntersticialPicture2;
		}

        if (UserData.savedata.ads_score >= score)
        {
            // ネット通信環境にない場合広告を表示しない。
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                return AdsTiming.None;
            }

            if(SingletonMono<UserData>.I().isBooted)
            {
                if(SingletonMono<InterstitialAdsMgr>.I().isLoadedInterstitial)
                {
                    return AdsTiming.IntersticialPicture;
                }
            }            
        }

        return AdsTiming.None;
    }

    /// <summary>
    /// The free gem offer follows the ad timing. It appears on every result where a timing was
    /// chosen, even for no-ads users whom Start never sends into the Ads state.
    /// </summary>
    bool CheckFreeGemDisplayTiming()
    {
        if(m_AdsTiming != AdsTiming.None)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region 動画広告でジェムタイミング判定

    // ジェム付与動画広告の表示タイミング判定
    bool CheckAdsToGemDisplayTiming()
    {
        // 動画広告を3回に一回表示
        if (UserData.savedata.video_ads_score < 3)
		{
			return false;
		}

        // Past the counter gate, the offer shows on a clear, or on a miss after at least five
        // consecutive misses. It never shows alongside the free gem offer, and only when a video
        // service is available.
        bool is_stage_clear = SingletonMono<UserData>.I().stage.clear;
        bool is_continuous_miss = UserData.savedata.continuous_miss >= 5 && SingletonMono<UserData>.I().stage.miss;

        if(is_stage_clear || is_continuous_miss)
        {

            if(CheckFreeGemDisplayTiming())
            {
                return false;
            }

            if(m_VideoAds.adsServiceType == VideoAdsDispatcher.AdsServiceType.None)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    #endregion

    #region UI関連

    /// <summary>
    /// name is a slash-separated path under root, as every caller in this class passes it.
    /// </summary>
    internal void SetGemButtonActive(GameObject root, string name, bool active)
    {
        root.transform.FindChild(name).gameObject.SetActive(active);
    }

    /// <summary>
    /// Freezes a used gem button. It turns off its Button, stops the nearest Animator at or above
    /// it, sets the parent's scale back to 1 and hides the contents/push_icon child.
    /// </summary>
    internal void SetGemButtonInteractive(GameObject root, string name, bool interactive)
    {
        GameObject button = root.transform.FindChild(name).gameObject;
        button.GetComponent<Button>().interactable = interactive;
        button.GetComponentInParent<Animator>().enabled = false;
        button.transform.parent.localScale = Vector3.one;
        
        GameObject push_icon = button.transform.FindChild("contents/push_icon").gameObject;
        push_icon.SetActive(false);
    }

    internal GameObject GetUserGemRoot(GameObject root)
    {
        return root.transform.Find("UserGemRoot").gameObject;
    }

    /// <summary>
    /// imm goes straight to NumImgCtrl.Set. Start passes true for the first value; later refreshes
    /// after grants use the default false.
    /// </summary>
    internal void SetUserGemNumUI(GameObject ui_root, uint num, bool imm = false)
    {
        GameObject user_gem_ui_root = GetUserGemRoot(ui_root);
        // Inactive objects included: StateMain updates the count while the canvases are still hidden after an ad.
        NumImgCtrl num_img_ctrl = user_gem_ui_root.GetComponentInChildren<NumImgCtrl>(true);
        num_img_ctrl.Set((int)num, imm);
    }

    #endregion

    #region UIレイアウト

    // リザルト情報バーの間隔調整：クリアした時
    void AdjustClearedInfoBar(int info_display_count)
    {
		// With no bars, the marks and the gem counter are moved to fixed heights and no bar is
		// positioned.
		if(info_display_count == 0)
		{
			m_ClearedRoot.transform.FindChild("ok_mark").SetLocalPositionY(80f);
			m_ClearedRoot.transform.FindChild("star_mark").SetLocalPositionY(80f);
            GetUserGemRoot(m_ClearedRoot).transform.SetLocalPositionY(-56f);
            return;
		}

        // This only logs. A count above 3 falls to the default case, which leaves no position
        // list.
        if(info_display_count > 3)
        {
            Debug.Log("AdjustClearedInfoBar oversize.");
        }

        List<Vector2> pos_list;

        switch(info_display_count)
        {
            default:
                pos_list = null;
                break;

            case 1:
                pos_list = InfoPositions1;
                break;

            case 2:
                pos_list = InfoPositions2;
                break;

            case 3:
                pos_list = InfoPositions3;
                break;
        }

        // i advances once per active bar, so bars take slots in this order: clear bonus, stage
        // gem, ads to gem, free gem. For example, with only stage gem and free gem active and a
        // count of 2, they get x -150 and 150.
        int i = 0;

        Transform info_bars_root = m_ClearedRoot.transform.FindChild("info_bars_root");

        GameObject clear_bonus_root = info_bars_root.FindChild("clear_bonus_gem_root").gameObject;
        GameObject stage_gem_root = info_bars_root.FindChild("stage_gem_root").gameObject;
        GameObject ads_to_gem_root = info_bars_root.FindChild("ads_to_gem_root").gameObject;
        GameObject free_gem_root = info_bars_root.FindChild("free_gem_root").gameObject;

        // Requires the count passed in to equal the number of active bars checked here, so that
        // each i++ indexes inside pos_list.
        if(clear_bonus_root.activeSelf)
        {
            clear_bonus_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
        if(stage_gem_root.activeSelf)
        {
            stage_gem_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
        if(ads_to_gem_root.activeSelf)
        {
            ads_to_gem_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
        if(free_gem_root.activeSelf)
        {
            free_gem_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
    }

    // リザルト情報バーの間隔調整：Missした時
    void AdjustMissedInfoBar(int info_display_count)
    {
		// With no bars, the miss mark and the gem counter are moved to fixed heights and nothing
		// else is placed.
		if(info_display_count == 0)
		{
			m_MissedRoot.transform.FindChild("miss_mark").SetLocalPositionY(80f);
            GetUserGemRoot(m_MissedRoot).transform.SetLocalPositionY(-56f);
			return;
		}

        if(info_display_count > 2)
        {
            Debug.Log("AdjustMissedInfoBar oversize.");
        }

        List<Vector2> pos_list;

        switch(info_display_count)
        {
            default:
                pos_list = null;
                break;

            case 1:
                pos_list = InfoPositions1;
                break;

            case 2:
                pos_list = InfoPositions2;
                break;
        }

        int i = 0;

        // The missed layout has only the ads-to-gem and free gem bars, which is why counts stop at
        // 2 here.
        Transform info_bars_root = m_MissedRoot.transform.FindChild("info_bars_root");

        GameObject ads_to_gem_root = info_bars_root.FindChild("ads_to_gem_root").gameObject;
        GameObject free_gem_root = info_bars_root.FindChild("free_gem_root").gameObject;

        if(ads_to_gem_root.activeSelf)
        {
            ads_to_gem_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
        if(free_gem_root.activeSelf)
        {
            free_gem_root.GetComponent<RectTransform>().SetLocalPositionX(pos_list[i++].x);
        }
    }

    #endregion

    /// <summary>
    /// The video service calls this when a video finishes. On success it logs the event, grants
    /// Result_AdsToGemCount, saves, refreshes the counter and disables the ads-to-gem button on the
    /// active root. The raycaster is turned back on whether or not the video succeeded.
    /// </summary>
    void OnVideoAdsEnd(bool success)
    {
        if(success)
        {
            // event
            string event_key = "AdsToGem";
            var event_value = new Dictionary<string, object>();
            event_value.Add("Result", UserData.Result_AdsToGemCount);
            ElnebexAnalytics.CustomEvent(event_key, event_value);

            SingletonMono<UserData>.I().AddUserGem(UserData.Result_AdsToGemCount);
            SingletonMono<UserData>.I().Save();

            if(m_MissedRoot.activeSelf)
            {
                SetUserGemNumUI(m_MissedRoot, SingletonMono<UserData>.I().GetUserGemCount());
                SetGemButtonInteractive(m_MissedRoot, "info_bars_root/ads_to_gem_root/button", false);
                // opacity
                m_MissedRoot.transform.Find("info_bars_root/ads_to_gem_root").GetComponent<Image>().enabled = false;
            }

            if(m_ClearedRoot.activeSelf)
            {
                SetUserGemNumUI(m_ClearedRoot, SingletonMono<UserData>.I().GetUserGemCount());
                SetGemButtonInteractive(m_ClearedRoot, "info_bars_root/ads_to_gem_root/button", false);
                // opacity
                m_ClearedRoot.transform.Find("info_bars_root/ads_to_gem_root").GetComponent<Image>().enabled = false;
            }

            Sound.player.Play("kouka-on-lab__money-drop1");
        }

        UISupport.SetCanvasRaycasterEnable(true);
    }

    /// <summary>
    /// The order of steps matters. The ad timing is computed before the layout blocks because both
    /// offer checks read m_AdsTiming. Each layout's counter is set with savedata.gem before any
    /// gems are added, so StateMain can later show the increase.
    /// </summary>
    void Start()
    {
        m_VideoAds = new VideoAdsDispatcher(true);
        // Only the two named services get the finish callback. With any other service type, no
        // callback is set here.
        switch(m_VideoAds.adsServiceType)
        {
            case VideoAdsDispatcher.AdsServiceType.AdColony:
            case VideoAdsDispatcher.AdsServiceType.UnityAds:
                {
                    m_VideoAds.onVideoFinish = OnVideoAdsEnd; 
                }
                break;

            default:
                break;
        }

        // The banner is optional. It is shown only for the listed system languages and is always
        // hidden for no-ads users.
        GameObject mimic_banner = GameObject.Find("MimicBanner");
        if(mimic_banner != null)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Thai:
                case SystemLanguage.Turkish:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Indonesian:
                case SystemLanguage.Japanese:
                case SystemLanguage.Korean:
                case SystemLanguage.Chinese:
                case SystemLanguage.French:
                {
                    mimic_banner.SetActive(true);
                }
                break;

                default:
                {
                    mimic_banner.SetActive(false);
                }
                break;
            }

            if(SingletonMono<UserData>.I().CheckNoAds())
            {
                mimic_banner.SetActive(false);
            }
        }

        m_CanvasBase = GameObject.Find("ResultScene/Canvas");
		m_CanvasMain = GameObject.Find("ResultScene/CanvasMain");

        // Every object tagged Shadow is deactivated when the scene starts.
        var shadow_objs = GameObject.FindGameObjectsWithTag("Shadow");
        foreach(var shadow in shadow_objs)
        {
            shadow.SetActive(false);
        }

		m_State.Add(State.Ads, StateAds);
		m_State.Add(State.Main, StateMain);

		int stage_idx = SingletonMono<UserData>.I().stage.stageIdx;
        SingletonMono<UserData>.I().UpdatePlayCount(SingletonMono<UserData>.I().stage.clear);

        // 広告タイミングチェック
        m_AdsTiming = CheckAdsDisplayTiming();
        // Resetting the counters uses up the trigger, so the same timing is not chosen again until
        // the counters climb back past their thresholds.
        if(m_AdsTiming == AdsTiming.IntersticialPicture2)
        {
            UserData.savedata.play_count4free_gem = 0;
        }
        else if(m_AdsTiming == AdsTiming.IntersticialPicture)
        {
            UserData.savedata.ads_score = 0;
            UserData.savedata.play_count4free_gem = 0;
        }

        int info_display_count = 0;

        // フリージェムの個数
        if(Application.systemLanguage == SystemLanguage.Japanese)
        {
            FreeGemNum = 3;
        }
        else
        {
            FreeGemNum = 5;
        }

        // True when a rewarded video offer is shown to a user who has not bought no-ads. It feeds
        // the projected gem total and hides the menu buttons.
        bool is_display_free_gem_from_ads = false;

        if(SingletonMono<UserData>.I().stage.miss)
        {
            SetUserGemNumUI(m_MissedRoot, UserData.savedata.gem, true);

            m_CanvasBase.transform.FindChild("base_ok").gameObject.SetActive(false);
            m_ClearedRoot.SetActive(false);

            // ジェム付与動画の表示タイミング判定、表示内容切替
            if(!CheckAdsToGemDisplayTiming())
            {
                SetGemButtonActive(m_MissedRoot, "info_bars_root/ads_to_gem_root", false);
            }
            else
            {
                // Showing the offer clears the video counter even for no-ads users, who get a free
                // gem button instead of the video.
                UserData.savedata.video_ads_score = 0;

                // AdsFreeに課金している場合はフリージェム
                if(SingletonMono<UserData>.I().CheckNoAds())
                {
                    SetGemButtonActive(m_MissedRoot, "info_bars_root/ads_to_gem_root", false);

                    // No-ads users get the free gem bar set to Result_HasNoAdsGemCount. The count
                    // increment below then counts it in place of the video bar.
                    NumImgCtrl num_img_ctrl = m_MissedRoot.transform.FindChild("info_bars_root/free_gem_root/button").GetComponent<NumImgCtrl>();
                    num_img_ctrl.Set(UserData.Result_HasNoAdsGemCount, false);
                    FreeGemNum = UserData.Result_HasNoAdsGemCount;
                    m_IsDisplayNoAdsFreeGem = true;
                }
                else
                {
                    is_display_free_gem_from_ads = true;
                }

                ++info_display_count;
            }

            m_Buttons_Ctrl = GameObject.Find("ResultScene/CanvasMain/MissedRoot/buttons");
            // After enough consecutive misses, Skip replaces OK. On the last stage (stage_idx + 1
            // equal to STAGE.NUM) OK stays and Skip is hidden instead.
            if(UserData.savedata.continuous_miss >= UserData.Skip_ContinuousMiss)
            {
                if(stage_idx + 1 < STAGE.NUM)
                {
                    m_Buttons_Ctrl.transform.Find("OkButton").gameObject.SetActive(false);
                }
                else
                {
                    m_Buttons_Ctrl.transform.Find("SkipButton").gameObject.SetActive(false);
                }
            }
            else
            {
                m_Buttons_Ctrl.transform.Find("SkipButton").gameObject.SetActive(false);
            }

            //ジェム無料手渡し
            if(!CheckFreeGemDisplayTiming())
            {
                // With no ad timing, the free gem bar stays only if the no-ads path above already
                // filled it; otherwise it is hidden and nothing is granted.
                if(!m_IsDisplayNoAdsFreeGem)
                {
                    SetGemButtonActive(m_MissedRoot, "info_bars_root/free_gem_root", false);
                    FreeGemNum = 0;
                }
            }
            else
            {
                m_IsDisplayNoAdsFreeGem = true;
                NumImgCtrl num_img_ctrl = m_MissedRoot.transform.FindChild("info_bars_root/free_gem_root/button").GetComponent<NumImgCtrl>();
                num_img_ctrl.Set(FreeGemNum, false);
                ++info_display_count;
            }

            AdjustMissedInfoBar(info_display_count);

            // event
            string event_key = "Stage";
            var event_value = new Dictionary<string, object>();
            // The analytics event records the stage number counting from 1.
            event_value.Add("Miss", stage_idx + 1);
            ElnebexAnalytics.CustomEvent(event_key, event_value);
        }
        else
        {
            SetUserGemNumUI(m_ClearedRoot, UserData.savedata.gem, true);

            m_CanvasBase.transform.FindChild("base_ng").gameObject.SetActive(false);
            m_MissedRoot.SetActive(false);

            // Read before SetStageCleared so the bonus is granted only on this stage's first nice
            // clear.
            bool is_1st_nice = !UserData.savedata.stageData[stage_idx].nice;

            SingletonMono<UserData>.I().SetStageCleared(stage_idx, SingletonMono<UserData>.I().stage.nice);

            if(SingletonMono<UserData>.I().stage.nice)
            {
                m_ClearedRoot.transform.FindChild("ok_mark").gameObject.SetActive(false);
                m_ClearedRoot.transform.FindChild("star_mark").gameObject.SetActive(true);

                // クリアボーナス
                if(is_1st_nice)
                {
                    ++info_display_count;
                    SingletonMono<UserData>.I().AddUserGem(UserData.Stage_NiceClearGemCount);
                }
                else
                {
                    m_ClearedRoot.transform.FindChild("info_bars_root/clear_bonus_gem_root").gameObject.SetActive(false);
                }
            }
            else
            {
                m_ClearedRoot.transform.FindChild("ok_mark").gameObject.SetActive(true);
                m_ClearedRoot.transform.FindChild("star_mark").gameObject.SetActive(false);

                // クリアボーナス
                m_ClearedRoot.transform.FindChild("info_bars_root/clear_bonus_gem_root").gameObject.SetActive(false);
            }

            if(SingletonMono<UserData>.I().stage.got_gem)
            {
                // A collected stage gem adds a flat 5 gems, and clearStageGem is then called for
                // this stage index.
                SingletonMono<UserData>.I().AddUserGem(5);
                SingletonMono<UserData>.I().clearStageGem(stage_idx);

                ++info_display_count;
            }
            else
            {
                m_ClearedRoot.transform.FindChild("info_bars_root/stage_gem_root").gameObject.SetActive(false);
            }

            // ジェム付与動画の表示タイミング判定、表示内容切替
            if(!CheckAdsToGemDisplayTiming())
            {
                SetGemButtonActive(m_ClearedRoot, "info_bars_root/ads_to_gem_root", false);
            }
            else
            {
                UserData.savedata.video_ads_score = 0;

                // AdsFreeに課金している場合はフリージェム
                if(SingletonMono<UserData>.I().CheckNoAds())
                {
                    SetGemButtonActive(m_ClearedRoot, "info_bars_root/ads_to_gem_root", false);

                    NumImgCtrl num_img_ctrl = m_ClearedRoot.transform.FindChild("info_bars_root/free_gem_root/button").GetComponent<NumImgCtrl>();
                    num_img_ctrl.Set(UserData.Result_HasNoAdsGemCount, false);
                    FreeGemNum = UserData.Result_HasNoAdsGemCount;
                    m_IsDisplayNoAdsFreeGem = true;
                }
                else
                {
                    is_display_free_gem_from_ads = true;
                }


                ++info_display_count;
            }

            //ジェム無料手渡し
            if(!CheckFreeGemDisplayTiming())
            {
                if(!m_IsDisplayNoAdsFreeGem)
                {
                    SetGemButtonActive(m_ClearedRoot, "info_bars_root/free_gem_root", false);
                    FreeGemNum = 0;
                }
            }
            else
            {
                m_IsDisplayNoAdsFreeGem = true;
                NumImgCtrl num_img_ctrl = m_ClearedRoot.transform.FindChild("info_bars_root/free_gem_root/button").GetComponent<NumImgCtrl>();
                num_img_ctrl.Set(FreeGemNum, false);
                ++info_display_count;
            }

            AdjustClearedInfoBar(info_display_count);

            // Adds the free gem and video rewards not yet claimed to the gems already granted.
            // This shows the shop buttons if the player could buy an avatar after claiming them.
            // For example, 20 owned plus FreeGemNum 5 plus a shown video offer checks 25 plus
            // Result_AdsToGemCount.
            int projected_gem_num = (int)SingletonMono<UserData>.I().GetUserGemCount();
            projected_gem_num += FreeGemNum;
            if(is_display_free_gem_from_ads)
            {
                projected_gem_num += UserData.Result_AdsToGemCount;
            }

            // Both groups are looked up by name. The one not chosen is deactivated, and the chosen
            // one becomes m_Buttons_Ctrl.
            m_Buttons_HasShopRoot = GameObject.Find("has_shop");
            m_Buttons_NotShopRoot = GameObject.Find("not_shop");

            if(SingletonMono<UserData>.I().ExistsBuyableAvatar(projected_gem_num))
            {
                m_Buttons_NotShopRoot.SetActive(false);
                m_Buttons_Ctrl = m_Buttons_HasShopRoot;
            }
            else
            {
                m_Buttons_HasShopRoot.SetActive(false);
                m_Buttons_Ctrl = m_Buttons_NotShopRoot;
            }

            // event
            string event_key = "Stage";
            var event_value = new Dictionary<string, object>();
            event_value.Add("Clear", stage_idx + 1);
            ElnebexAnalytics.CustomEvent(event_key, event_value);
        }

        // One save records the counter resets, the stage result and the gem grants made above.
        SingletonMono<UserData>.I().Save();

		// While a gem offer is on screen the menu buttons start hidden. StateMain step 1 shows
		// them again.
		if(m_IsDisplayNoAdsFreeGem || is_display_free_gem_from_ads)
		{
            SetMenuButtonDisplay(false);
		}

		// The canvases stay hidden during the interstitial. No-ads users, and results with no
		// timing, go straight to Main.
		if(SingletonMono<UserData>.I().CheckNoAds() == false && m_AdsTiming != AdsTiming.None)
		{
			m_CanvasBase.SetActive(false);
			m_CanvasMain.SetActive(false);
			m_State.Set(State.Ads);
		}
		else
		{
            m_State.Set(State.Main);
		}
    }

	void Update () 
    {
        m_State.Update(Time.deltaTime);
	}

	void StateAds()
	{
		if(m_State.Is1stUpdate())
		{
			// On the first update the ad is shown only if it is still loaded; otherwise the state
			// moves straight to Main without waiting.
			if(SingletonMono<UserData>.I().isBooted && SingletonMono<InterstitialAdsMgr>.I().isLoadedInterstitial)
			{
				SingletonMono<InterstitialAdsMgr>.I().ShowInterstitial();
			}
			else
			{
				m_State.Set(State.Main);
				return;
			}
		}

		// 0.5秒たっていたら逃げ道を作る
		if(m_State.Time >= 0.5f && SingletonMono<InterstitialAdsMgr>.I().IsClosedIntersticial())
		{
			m_State.Set(State.Main);
		}
	}

    void SetMenuButtonDisplay(bool enable)
    {
        m_Buttons_Ctrl.SetActive(enable);
    }

	/// <summary>
	/// Step 0 waits for the share capture on a clear (at most 1 s) and passes at once on a miss.
	/// Step 1 waits one more second when a free gem button is shown, then shows the menu buttons.
	/// Step 2 does nothing further.
	/// </summary>
	void StateMain()
	{
		if(m_State.Is1stUpdate())
		{
			if(SingletonMono<UserData>.I().isBooted)
			{
				//バナーの表示
				SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerTop);
				SingletonMono<BannerAdsMgr>.I().Show(BannerAdsMgr.Type.BannerBottom);
			}

            // UIのジェム数更新
            if(m_ClearedRoot.activeSelf)
            {
                // The refresh goes without the immediate flag, starting from the value Start set
                // before this result's gems were added.
                SetUserGemNumUI(m_ClearedRoot, UserData.savedata.gem);
            }
            else if(m_MissedRoot.activeSelf)
            {
                SetUserGemNumUI(m_MissedRoot, UserData.savedata.gem);
            }
		}

        switch(m_State.Step)
        {
            case 0:
                {
                    bool is_finished = false;
                    if (SingletonMono<UserData>.I().stage.miss)
                    {
                        is_finished = true;
                    }
                    else if (SingletonMono<UserData>.I().stage.clear)
                    {
                        // The share image capture, or a one-second fallback, gates revealing the
                        // cleared layout so OnShare finds the capture ready in most cases.
                        is_finished = (SingletonMono<ElnebexShare>.I().isCaptured || m_State.StepTime >= 1.0f);
                    }

                    if(is_finished)
                    {
                        m_CanvasBase.SetActive(true);
                        m_CanvasMain.SetActive(true);
                        if(m_ClearedRoot.activeSelf == true)
                        {
                            if(SingletonMono<UserData>.I().stage.nice)
                            {
                                Sound.player.Play("se_maoudamashii_onepoint09");
                            }
                        }
                        m_State.Step = 1;
                    }
                }
                break;

            case 1:
                {
                    // Without a free gem button the buttons appear on the first step-1 update.
                    // With one, they appear after a second.
                    if(!m_IsDisplayNoAdsFreeGem || m_State.StepTime >= 1.0f)
                    {
                        SetMenuButtonDisplay(true);
                        m_State.Step = 2;
                    }
                }
                break;
        }
	}

	public void OnRetry()
	{
		if(m_State.Is(State.Main) == false) { return; }

        // Raycasting is turned off before the scene load so no further button presses land during
        // the transition.
        UISupport.SetCanvasRaycasterEnable(false);

		int stage_idx = SingletonMono<UserData>.I().stage.stageIdx;
        // Reloads the scene of the stage that just ended and hides both banners if the app is
        // booted.
        string scene_file = StageFileTable.GetSceneFile(stage_idx);
        SceneLoader.LoadAsyncTransitionImmediately(scene_file);

        if(SingletonMono<UserData>.I().isBooted)
        {
            //非表示の設定
            SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerTop);
            SingletonMono<BannerAdsMgr>.I().Hide(BannerAdsMgr.Type.BannerBottom);
        }
	}

	public void OnBack()
	{
		if(m_State.Is(State.Main) == false) { return; }

		int stage_idx = SingletonMono<UserData>.I().stage.stageIdx;
		stage_idx++;

		// stage_idx now counts from 1, so a review is asked after clearing stages 15, 30, 45 and
		// so on. For example, index 14 becomes 15 and qualifies.
		bool is_review_check_stage = (stage_idx >= 15 && (stage_idx % 15) == 0);
		bool is_stage_cleared = SingletonMono<UserData>.I().stage.clear;
		bool should_ask_review = (is_stage_cleared && is_review_check_stage);

		if(should_ask_review && (UserData.savedata.reviewed == false))
		{
            PlatformDialog.SetButtonLabel(TextData.AskReview_Yes, TextData.AskReview_No);
            // Both choices set reviewed, so the prompt is not shown again while it stays true.
            // Only the cancel choice leaves for StageSelect; the yes choice opens the review page
            // and stays.
            PlatformDialog.Show(TextData.AskReview,
                                PlatformDialog.Type.OKCancel,
                                () =>
                                {
                                    UserData.savedata.reviewed = true;
                                    URLSupport.JumpToReviewPage();
                                },
                                () =>
                                {
                                    UISupport.SetCanvasRaycasterEnable(false);
                                    SceneLoader.LoadAsyncTransitionImmediately("StageSelect");
                                    UserData.savedata.reviewed = true;
                                });
		}
		else
		{
            UISupport.SetCanvasRaycasterEnable(false);

            // The sound depends on the outcome: a decision sound after a clear and a click after a
            // miss.
            if(SingletonMono<UserData>.I().stage.clear)
            {
                Sound.player.Play("soundeffectlab__decision23");
            }
            else
            {
                Sound.player.Play("click1");
            }

			SceneLoader.LoadAsyncTransitionImmediately("StageSelect");
		}
	}

    public void OnReview()
    {
        if(m_State.Is(State.Main) == false) { return; }

        Sound.player.Play("click1");

        URLSupport.JumpToReviewPage();
        UserData.savedata.reviewed = true;
    }

    public void OnShop()
    {
        if(m_State.Is(State.Main) == false) { return; }

        UISupport.SetCanvasRaycasterEnable(false);
        SceneLoader.LoadAsyncTransitionImmediately("Shop");

        Sound.player.Play("click1");
    }

    public void OnShare()
    {
        if(m_State.Is(State.Main) == false) { return; }

        // Sharing needs a captured image; the same flag ends StateMain step 0 on a clear.
        if(SingletonMono<ElnebexShare>.I().isCaptured == false)
        {
            return;
        }

        Sound.player.Play("click1");

        // The share text follows the system language and shows the stage number counting from 1.
        string text = string.Empty;

        if(Application.systemLanguage == SystemLanguage.Japanese)
        { 
            int display_stage = SingletonMono<UserData>.I().stage.stageIdx + 1;
            text = $"#HOLE ステージ{display_stage}をクリアしたよ！";
        }
        else
        {
            int display_stage = SingletonMono<UserData>.I().stage.stageIdx + 1;
            text = $"I just cleared Level {display_stage} in #HOLE ! yay !";
        }

        SingletonMono<ElnebexShare>.I().Share(text);

        // event
        string event_key = "Share";
        var event_value = new Dictionary<string, object>();
        event_value.Add("Clicked", 1);
        ElnebexAnalytics.CustomEvent(event_key, event_value);
    }

    public void OnAdsToGem()
    {
        if(m_State.Is(State.Main) == false) { return; }

        // The reward comes later through OnVideoAdsEnd, which Start connects only for the two
        // named service types.
        if(m_VideoAds.adsServiceType != VideoAdsDispatcher.AdsServiceType.None)
        {
            Sound.player.Play("click1");
            m_VideoAds.Play(0);
        }
    }

    public void OnFreeGem()
    {
        if(m_State.Is(State.Main) == false) { return; }

        // Grants FreeGemNum and saves, then disables the button on the active root so it cannot be
        // claimed twice.
        SingletonMono<UserData>.I().AddUserGem((uint)FreeGemNum);
        SingletonMono<UserData>.I().Save();

        string event_key = "FreeGem";
        var event_value = new Dictionary<string, object>();
        event_value.Add("Result", FreeGemNum);
        ElnebexAnalytics.CustomEvent(event_key, event_value);

        if(m_MissedRoot.activeSelf)
        {
            SetUserGemNumUI(m_MissedRoot, SingletonMono<UserData>.I().GetUserGemCount());
            SetGemButtonInteractive(m_MissedRoot, "info_bars_root/free_gem_root/button", false);
        }
        if(m_ClearedRoot.activeSelf)
        {
            SetUserGemNumUI(m_ClearedRoot, SingletonMono<UserData>.I().GetUserGemCount());
            SetGemButtonInteractive(m_ClearedRoot, "info_bars_root/free_gem_root/button", false);
        }

        Sound.player.Play("kouka-on-lab__money-drop1");
    }

    public void OnMimicBanner()
    {
        // Opens the store page for the mimic banner and logs an analytics event. Unlike most
        // handlers it does not check the state.
        Sound.player.Play("click1");

        string store_url = "http://store.example/app";

        Application.OpenURL(store_url);

        // event
        string event_key = "MetroApp";
        var event_value = new Dictionary<string, object>();
        event_value.Add("Mimic", 1);
        ElnebexAnalytics.CustomEvent(event_key, event_value);
    }

    public void OnSkip()
    {
        // event
        string event_key = "Stage";
        var event_value = new Dictionary<string, object>();
        event_value.Add("Skip", SingletonMono<UserData>.I().stage.stageIdx);
        ElnebexAnalytics.CustomEvent(event_key, event_value);

        SingletonMono<UserData>.I().SetStageSkip(SingletonMono<UserData>.I().stage.stageIdx);

        UISupport.SetCanvasRaycasterEnable(false);
        Sound.player.Play("click1");

        SceneLoader.LoadAsyncTransitionImmediately("StageSelect");
    }
}
