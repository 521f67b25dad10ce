/*
 * Keeps the player's persistent record (stage unlocks, clears and gem spots, the gem balance,
 * avatar unlocks, and the ad and shop counters) in one SaveData object, plus the stage in play in
 * CurrentStage. On Start it loads the save, rebuilding defaults when the first-boot mark is unset,
 * then runs the daily refresh, which resets the ad counters and redraws which stages carry a gem.
 * Mutators clamp counts and report gem, jump, stage and ball changes to AchievementCtrl. Changes
 * reach disk only through Save, which ResetSaveData and the daily refresh call themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserData : SingletonMono<UserData>
{
	public const int MAX_STAGE_NUM	= 500;
	public const int MAX_AVATAR_NUM	= 100;
	// The one item id set apart from the ball count; ids 1 to 98 count toward the ball achievements.
	public const int LARGE_BALL_ID = 99;
	public const int STAGE_PAGE_ICON_NUM = 120;

	public const int Stage_StageGemCount = 5;
	public const int Stage_NiceClearGemCount = 5;
	public const int Result_AdsToGemCount		= 15;
	public const int Result_FreeGemCount		= 5;
	public const int Result_HasNoAdsGemCount	= 15;
	public const int Shop_AdsToGemCount			= 15;

	public const int Skip_ContinuousMiss		= 3;

	public const int AdsTiming_Result_IntersticialPicture	= 5;
	public const int AdsTiming_Result_IntersticialPictureAdMob	= 8;
	public const int AdsTiming_Result_FreeGem_Japan			= 3;
	public const int AdsTiming_Result_FreeGem_NotJapan		= 5;

	public const int AdsTiming_Result_IntersticialPicture4Play	= 10;
	public const int AdsTiming_Result_IntersticialPictureAdMob4Play	= 10;

	private const string SaveFileName = "mtrapphole";

	private SaveData m_SaveData = new SaveData();
	public static SaveData savedata {
		get {
			return SingletonMono<UserData>.I().m_SaveData;
		}
	}

	/**
	 * 2回目以上の起動か？
	 */
	public bool isRivisited {
		get {
			// Counts as a revisit once the saved total jump count is above zero.
			return (m_SaveData.jump_count > 0);
		}
	}

	public bool newVersionFlag = false;

	public static bool developStageScreenShotMode = false;

	/// <summary>
	/// Not part of SaveData; it is set by TitleScene to skip setup on later visits in the same run.
	/// </summary>
	public bool isBooted { get; set; }

	public class StageData
	{
		public bool unlocked;	// プレイしてOKか？
		public bool gem_appear;	// ジェム表示フラグ
		public bool cleared;	// クリア済みフラグ
		public bool nice;		// ナイスクリアしたか
	}
	public class SaveData
	{
		public bool   mark_1stboot;
		public bool   isMute;
		public bool   reviewed;	// レビュー済みか？
		public uint   gem;
		public uint   gem_total;

		public int    jump_count;			// ジャンプした回数(累計)
		public List<StageData> stageData = new List<StageData>();

		public int play_count4free_gem;		// ジェム報酬表示用のプレイ数
		public int ads_score;				// 広告表示用のスコア
		public int video_ads_score;			// 動画広告表示用のスコア
		public System.DateTime gem_update_time = new System.DateTime(0);	// ジェムを更新した日時
		public int shop_ads_to_gem_count;	// ショップにてADS→GEM が実行された回数
		public System.DateTime shop_ads_to_gem_time = new System.DateTime(0);	// ADS→GEM を実行した時間
		public int ads_adcolony_count;		// 時間ごとにリセットされるCount

		public List<bool> avatar_unlocked = new List<bool>();
		public int avatar_id;
		public int avatar_effect_id;	// 未実装

		public int last_stage			= -1;
		public bool has_NoAds;
		public int continuous_miss;		// 連続ミス回数（主にスキップ判定用）
		public int app_version			  = -1;

		/// <summary>
		/// Every new record has 500 stage entries and 100 avatar flags, and only avatar 0 is
		/// unlocked.
		/// </summary>
		public SaveData()
		{
			for(int idx=0; idx<MAX_STAGE_NUM; ++idx) {
				stageData.Add(new StageData());
			}

			for(int i=0; i<MAX_AVATAR_NUM; ++i) {
				avatar_unlocked.Add(false);
			}
			avatar_unlocked[0] = true;
		}
	}

	public class CurrentStage
	{
		public int step { get; set; }
		public bool clear { get; set; }
		public bool nice { get; set; }
		public bool miss { get; set; }
		public bool damaged { get; set; }
		public bool got_gem { get; set; }
		public int stageIdx { get; set; }
		/// <summary>
		/// Always the negation of isStageFinished: the stage is playing until it has been cleared,
		/// nice-cleared or missed.
		/// </summary>
		public bool isPlaying {
			get {
				if(clear) {
					return false;
				}
				if(nice) {
					return false;
				}
				if(miss) {
					return false;
				}
				return true;
			}
		}
		/**
		 * ステージ終了判定
		 */
		public bool isStageFinished {
			get {
				if(clear) {
					return true;
				}
				if(nice) {
					return true;
				}
				if(miss) {
					return true;
				}
				return false;
			}
		}

		public void Restart()
		{
			step = 0;
			clear = false;
			nice = false;
			miss = false;
			damaged = false;
			got_gem = false;
		}
	}
	private CurrentStage m_CurrentStage = new CurrentStage();
	public CurrentStage stage {
		get {
			return m_CurrentStage;
		}
	}

	public int GetLastSelectedStageIdx()
	{
		return savedata.last_stage;
	}
	public void SetLastSelectedStageIdx(int stageIdx)
	{
		// Picking a different stage ends the current miss streak.
		if(savedata.last_stage != stageIdx) {
			savedata.continuous_miss = 0;
		}
		savedata.last_stage = stageIdx;
	}

	/**
	 * ステージクリア数を獲得
	 */
	public int GetStageStarNum(int stage_index)
	{
		// An index past the stage list gives 0, and the result is at most 1 (for a nice clear).
		if(m_SaveData.stageData.Count <= stage_index) {
			return 0;
		}

		int result = 0;
		StageData data = m_SaveData.stageData[stage_index];
		if(data.nice) {
			result++;
		}

		return result;
	}

	/**
	 * プレイ数更新
	 */
	public void UpdatePlayCount(bool cleared)
	{
		++m_SaveData.play_count4free_gem;

		// A clear adds 2 to ads_score and resets the miss streak. A miss adds 1 and extends the
		// streak. Both add one to video_ads_score.
		if(cleared) {
			m_SaveData.ads_score += 2;
			m_SaveData.video_ads_score++;

			savedata.continuous_miss = 0;
		} else {
			++m_SaveData.ads_score;
			m_SaveData.video_ads_score++;

			savedata.continuous_miss ++;
		}
	}

	public void SetStageCleared(int stageIdx, bool nice)
	{
		m_SaveData.stageData[stageIdx].cleared = true;
		// OR keeps an earlier nice clear when the stage is later cleared normally.
		m_SaveData.stageData[stageIdx].nice |= nice;
		// The last stage has no next entry to unlock.
		if(stageIdx +1 < m_SaveData.stageData.Count) {
			m_SaveData.stageData[stageIdx +1].unlocked = true;
		}

		SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Stage);
	}
	public void SetStageSkip(int currentStageIdx)
	{
		if(currentStageIdx+1 < m_SaveData.stageData.Count) {
			m_SaveData.stageData[currentStageIdx +1].unlocked = true;
		}
		m_SaveData.continuous_miss = 0;
	}

	public bool existsStageGem(int stageIdx)
	{
		return savedata.stageData[stageIdx].gem_appear;
	}
	public void clearStageGem(int stageIdx)
	{
		savedata.stageData[stageIdx].gem_appear = false;
	}

	public void AddUserGem(uint num)
	{
		savedata.gem += num;
		savedata.gem_total += num;

		// Caps are applied after adding; e.g. 995 plus 10 gives 1005, which is stored as 999.
		if(savedata.gem > 999) {
			savedata.gem = 999;
		}
		if(savedata.gem_total > 99999999u) {
			savedata.gem_total = 99999999u;
		}

		SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Gem);
	}
	public void ConsumeUserGem(uint num)
	{
		// Never goes below zero: taking 10 from a balance of 7 leaves 0.
		if(savedata.gem <= num) {
			savedata.gem = 0;
		} else {
			savedata.gem -= num;
		}
	}

	public uint GetUserGemCount()
	{
		return savedata.gem;
	}

	public void AddJumpCount(int add=1)
	{
		m_SaveData.jump_count += add;
		if(m_SaveData.jump_count > 999999999) {
			m_SaveData.jump_count = 999999999;
		}

		SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Jump);
	}

	/**
	 * ショップにてADS→GEM が実行時にカウント
	 */
	public void UpdateShopAdsToGemAuthCount()
	{
		savedata.shop_ads_to_gem_count++;
		savedata.shop_ads_to_gem_time = System.DateTime.Now;
	}
	/**
	 * ショップにてADS→GEM チェック
	 */
	public bool CheckAuth_ShopAdsToGem()
	{
		// The first three uses are always allowed. After that, a use is allowed once 600 seconds
		// have passed since the last one. The daily refresh clears the count.
		if(savedata.shop_ads_to_gem_count < 3) {
			return true;
		}

		System.TimeSpan diffTime = System.DateTime.Now - savedata.shop_ads_to_gem_time;
		if(diffTime.TotalSeconds >= 600) {
			return true;
		}

		return false;
	}
	/**
	 * AdColony利用回数
	 */
	public void UpdateAdColonyUsedCount()
	{
		savedata.ads_adcolony_count++;
	}
	/**
	 * AdColony利用可能チェック
	 */
	public bool CheckAuth_AdColony()
	{
		// Allowed while fewer than 20 uses are recorded; the daily refresh clears the count.
		if(savedata.ads_adcolony_count < 20) {
			return true;
		}
		return false;
	}

	public bool CheckNoAds()
	{
		return savedata.has_NoAds;
	}
	public void SetNoAdsFlag(bool flag)
	{
		savedata.has_NoAds = flag;
	}

	/// <summary>
	/// Social-action, store-jump and none prices are skipped; any other price enum's integer value is
	/// taken as its gem cost.
	/// </summary>
	public bool ExistsBuyableAvatar(int _gem = -1)
	{
		// A negative argument, including the default, means the player's current gem count.
		if(_gem < 0) {
			_gem = (int)GetUserGemCount();
		}

		foreach(KeyValuePair<int, AvatarInfo.ItemData> val in AvatarInfo.ItemList) {
			if(!val.Value.buyable) {
				continue;
			}

			if(IsAvatarUlocked(val.Key)) {
				continue;
			}

			switch(val.Value.price) {
			case AvatarInfo.Price.twitterFollow:
			case AvatarInfo.Price.facebookLike:
			case AvatarInfo.Price.storeJump:
			case AvatarInfo.Price.none:
				break;
			default:
				if((int)(val.Value.price) <= _gem) {
					return true;
				}
				break;
			}
		}

		return false;
	}

	public void UnlockAvatar(int id)
	{
		// Id 0 is skipped because every record starts with it unlocked, and ids past the list are
		// ignored; in either case no achievement update happens.
		if(id <= 0) {
			return;
		}
		if(m_SaveData.avatar_unlocked.Count <= id) {
			return;
		}
		m_SaveData.avatar_unlocked[id] = true;

		SingletonMono<AchievementCtrl>.I().UpdateAchievement(AchievementCtrl.Type.Ball);
	}
	public bool IsAvatarUlocked(int id)
	{
		return m_SaveData.avatar_unlocked[id];
	}

	public void SetAvatar(int id)
	{
		m_SaveData.avatar_id = id;
	}
	public int avatarId {
		get {
			return m_SaveData.avatar_id;
		}
	}

	public void Save()
	{
		SaveDataMgr.Save<SaveData>(m_SaveData);
	}

	private void SetupDefaultStageUnlock()
	{
		// Runs on every load as well as on reset, so these stages are unlocked in any save.
		m_SaveData.stageData[0].unlocked = true;	// 最初のステージがアンロックされていなかったらおかしい
		m_SaveData.stageData[10].unlocked = true;
		m_SaveData.stageData[STAGE.TUTORIAL1].unlocked = true;
	}

	public void ResetSaveData()
	{
		Debug.Log("ResetSaveData()");

		// Replaces the whole record. UpdateData_DayByDay then always redraws the gems, since a
		// fresh record's default gem date is far in the past. After that, stage 0 is given a gem.
		m_SaveData = new SaveData();
		UpdateData_DayByDay();

		m_SaveData.stageData[0].gem_appear = true;

		SetupDefaultStageUnlock();

		m_SaveData.avatar_unlocked[0] = true;
		m_SaveData.avatar_id = 0;
		m_SaveData.avatar_effect_id = 0;

		Save();
	}
	public void Load()
	{
		m_SaveData = SaveDataMgr.Load<SaveData>();

		// A loaded record whose first-boot mark is false is thrown away and rebuilt with defaults.
		if(!m_SaveData.mark_1stboot) {
			ResetSaveData();
		} else {
			SetupDefaultStageUnlock();
		}
	}

	private void Awake()
	{
		if(CheckAlreadyExists()) {
			return;
		}

		SaveDataMgr.SetFileName(SaveFileName);
	}
	private void Start()
	{
		// Load replaces the record before the daily refresh reads its dates.
		Load();
		m_CurrentStage.Restart();

		UpdateData_DayByDay();
	
		m_SaveData.stageData[STAGE.TUTORIAL1].unlocked = true;
	}
	private void Update()
	{
	}

	/**
	 * 時間経過での整理
	 */
	public void UpdateData_DayByDay()
	{
		System.DateTime today = System.DateTime.Today;
		System.TimeSpan diffTime = today - m_SaveData.gem_update_time;

		// 1日進んだら
		bool isUpdated = (m_SaveData.gem_update_time.Date != today.Date && diffTime.TotalSeconds > 0);
		if(isUpdated) {
			// SHOPでのADS広告の取得回数を0クリア
			m_SaveData.shop_ads_to_gem_count = 0;

			// AdColonyのカウントを0クリア
			m_SaveData.ads_adcolony_count = 0;

			// ジェム初期化
			m_SaveData.gem_update_time = today;

			List<UserData.StageData> stages = m_SaveData.stageData;
			{
				int repeat = 0;
				bool prevOn = false;
				int tryCount = 100;
				int pow = 20;
				// Stages are taken in runs of five (Stage_StageGemCount), and each run gets
				// exactly one gem. The chance is 20/tryCount, and tryCount falls 100, 80, 60, 40,
				// 20, so the odds rise from 20% to 25%, 33%, 50% and then near 100%. If the fifth
				// stage still misses, it is given the gem anyway. After a hit, the rest of the run
				// is skipped. The 500 stages thus get 100 gems.
				for(int i=0; i<stages.Count; ++i) {
					stages[i].gem_appear = false;

					if(prevOn) {
						repeat++;
						if(repeat >= Stage_StageGemCount) {
							repeat = 0;
							prevOn = false;
							tryCount = 100;
						}
						continue;
					}
					if(Random.Range(0f, (float)tryCount) < pow) {
						stages[i].gem_appear = true;
						prevOn = true;
						repeat++;

						if(repeat >= Stage_StageGemCount) {
							repeat = 0;
							prevOn = false;
							tryCount = 100;
						}

						continue;
					}
					// 確率を下げる
					tryCount -= pow;
					if(tryCount < pow) {
						tryCount = pow;
					}

					repeat++;
					if(repeat >= Stage_StageGemCount) {
						stages[i].gem_appear = true;
						repeat = 0;
						prevOn = false;
						tryCount = 100;
					}
				}
			}

			Save();
		}
	}
}
