/*
 * Builds a horizontally scrolling avatar shop. Start creates one item for each buyable
 * AvatarInfo.ItemList entry and stores its root and its "scaler" child by avatar id. Every frame,
 * Update shrinks items by their distance from world x 0. UpdateBuyButton then moves button
 * interactability to whichever page the scroll view now shows. A click goes to OnBuy, which
 * unlocks the item (by gems, a Facebook jump, a store-jump dialog or for free) or equips an
 * unlocked one, then saves UserData and sends analytics events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ShopScene : MonoBehaviour
{
	/// <summary>
	/// Must carry a NumImgCtrl; UpdateUserGemUI writes the gem count into it.
	/// </summary>
	[SerializeField] GameObject m_UserGemInfo;
	/// <summary>
	/// Start gives it the page count from m_ContentObject's children and the start page from
	/// GetIndexFromAvatarId.
	/// </summary>
	[SerializeField] ScrollSnapSelector m_ScrollView;
	/// <summary>
	/// Parent of the instantiated items; Start resizes its width to fit them.
	/// </summary>
	[SerializeField] RectTransform m_ContentObject;
	[SerializeField] GameObject m_BuyButton;

	/// <summary>
	/// Created in Start. OnVideoAdsEnd is hooked as its finish callback only for the AdColony and
	/// UnityAds service types.
	/// </summary>
	private VideoAdsDispatcher m_VideoAds;
	/// <summary>
	/// Set when the player is sent out of the app; OnApplicationPause plays the decision sound once
	/// on resume and clears it.
	/// </summary>
	bool se_request = false;

	/// <summary>
	/// Lock overlay sprite per price, filled in Start from sprite-name suffixes: a number (the
	/// price value itself), "fb" or "store".
	/// </summary>
	Dictionary<AvatarInfo.Price, Sprite> m_LockIcon = new Dictionary<AvatarInfo.Price, Sprite>();

	/// <summary>
	/// Item roots by avatar id, buyable items only; the indexer lookups in SetItemInteractable
	/// throw for any other id.
	/// </summary>
	Dictionary<int, GameObject>	m_ItemList = new Dictionary<int, GameObject>();
	/// <summary>
	/// Same keys as m_ItemList; Update scales this child and leaves the root's anchored position
	/// untouched.
	/// </summary>
	Dictionary<int, GameObject>	m_ItemScaler = new Dictionary<int, GameObject>();
	/// <summary>
	/// Scroll index seen on the previous UpdateBuyButton call; -1 until Start reads the scroll
	/// view's hIndex.
	/// </summary>
	int	m_PrevIndex = -1;


	/// <summary>
	/// Scale floor for items unselectDistance or more world units from x 0; closer items
	/// interpolate linearly up to 1 at x 0.
	/// </summary>
	float unselectScale = 0.4f;
	float unselectDistance = 192.0f;

    internal void UpdateUserGemUI( bool imm = false)
    {
		uint gemCount = UserData.I().GetUserGemCount();

		m_UserGemInfo.GetComponent<NumImgCtrl>().Set((int)gemCount, imm);
    }
    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
    }

	/// <summary>
	/// On success, grants UserData.Shop_AdsToGemCount gems, records the use, saves, hides the ad
	/// offer and refreshes the gem display. Raycasting is re-enabled either way, undoing
	/// OnAdsToGem.
	/// </summary>
	void OnVideoAdsEnd(bool success)
	{
		if (success)
		{
			SingletonMono<UserData>.I().AddUserGem(UserData.Shop_AdsToGemCount);
			SingletonMono<UserData>.I().UpdateShopAdsToGemAuthCount();
			SingletonMono<UserData>.I().Save();

            SetAdsToGemEnable(false);
            UpdateUserGemUI(false);
		}
        UISupport.SetCanvasRaycasterEnable(true);
    }

	void Start()
	{
		var sprites = Resources.LoadAll<Sprite>("PlayerShop/PlayerShop_00");

		foreach (var sprite in sprites)
		{
			// With no underscore, LastIndexOf gives -1, so the substring starts at 0 and the whole
			// name becomes the key.
			var idbegin = sprite.name.LastIndexOf('_');

			var key = sprite.name.Substring(idbegin + 1);

			int id = 0;

			// A numeric suffix is cast straight to Price, e.g. "_300" keys price value 300. Add
			// throws if two sprites map to one price, and names matching no branch are ignored.
			if (int.TryParse(key, out id))
			{
				m_LockIcon.Add((AvatarInfo.Price)id, sprite);
			}
			else if (key == "fb")
			{
				m_LockIcon.Add(AvatarInfo.Price.facebookLike, sprite);
			}
			else if (key == "store")
			{
				m_LockIcon.Add(AvatarInfo.Price.storeJump, sprite);
			}
		}

        UpdateUserGemUI( true);

        // Read before the items exist so that the first UpdateBuyButton call compares against the
        // starting page.
        m_PrevIndex = m_ScrollView.hIndex;

		var itemPrefab = Resources.Load<GameObject>("PlayerShop/shopitem");
		// First item sits at x 128, each next one 160 further right: 128, 288, 448, and so on.
		Vector2 contentPos = new Vector2( 128.0f, 0.0f);

		// This iteration order sets the page order; GetIndexFromAvatarId walks the list the same
		// way to find a page.
		foreach (var item in AvatarInfo.ItemList)
		{
			if (!item.Value.buyable)
			{
				continue;
			}
			var itemObject = GameObject.Instantiate(itemPrefab);
			itemObject.transform.SafeSetParent( m_ContentObject);
			// UpdateBuyButton reads this id back from the scroll view's page objects.
			itemObject.GetComponent<ShopItem>().id = item.Key;

			m_ItemList.Add(item.Key, itemObject);

			var itemScalerObject = itemObject.transform.FindChild("scaler").gameObject;
			var image = itemScalerObject.transform.Find("image").GetComponent<Image>();

			string spritePath = "PlayerShop/avatar/" + item.Value.sprite;
			image.sprite = Resources.Load<Sprite>( spritePath);
			// Every button starts disabled; only the selected page gets enabled later.
			SetItemInteractable(item.Key, false);

			if (SingletonMono<UserData>.I().IsAvatarUlocked(item.Key))
			{
				var lockObject = itemScalerObject.transform.Find("lock").gameObject;
				lockObject.SetActive(false);
			}
			else
			{
				var lockObject = itemScalerObject.transform.Find("lock").gameObject;
				// The indexer throws if Start found no lock sprite for this item's price.
				lockObject.GetComponent<Image>().sprite = m_LockIcon[item.Value.price];
			}
			// Hides the "you" marker on every item but the equipped avatar.
			if (SingletonMono<UserData>.I().avatarId != item.Key)
			{
				itemScalerObject.transform.Find("you").gameObject.SetActive(false);
			}
			itemObject.GetComponent<RectTransform>().anchoredPosition = contentPos;
			contentPos.x += 160.0f;
			m_ItemScaler.Add(item.Key, itemScalerObject);

			// The listener captures tmpid and passes it to OnBuy.
			var tmpid = item.Key;
			var button = itemObject.GetComponentInChildren<Button>();

			UnityEngine.Events.UnityAction onclick = ()	=>
			{
				OnBuy(tmpid);
			};
			button.onClick.AddListener(onclick);
		}


		// スクロールビュー作成
		float contentWidth = 256.0f +
			(m_ContentObject.childCount - 1) * 160.0f;

		// Width is 256 plus 160 per extra child, e.g. 5 items give 256 + 4*160 = 896, which leaves
		// a 128 margin past the last item at x 768.
		Vector2 sizeDelta = m_ContentObject.sizeDelta;
		sizeDelta.x = contentWidth;
		m_ContentObject.sizeDelta = sizeDelta;


		// Markers, start page, page count and the selected button are all set before ResetView
		// applies the view.
		UpdateAvatarUI(SingletonMono<UserData>.I().avatarId);
		m_ScrollView.hIndex = GetIndexFromAvatarId(SingletonMono<UserData>.I().avatarId);
		m_ScrollView.horizontalPages = m_ContentObject.childCount;
		UpdatePriceUI(SingletonMono<UserData>.I().avatarId);
		SetItemInteractable(SingletonMono<UserData>.I().avatarId,true);
		m_ScrollView.ResetView();

		// The auth check result goes to the dispatcher; its service type decides whether the
		// ads-for-gems control is shown.
		m_VideoAds = new VideoAdsDispatcher( SingletonMono<UserData>.I().CheckAuth_ShopAdsToGem());
		switch (m_VideoAds.adsServiceType)
		{
			case VideoAdsDispatcher.AdsServiceType.AdColony:
			case VideoAdsDispatcher.AdsServiceType.UnityAds:
				SetAdsToGemEnable(true);
				m_VideoAds.onVideoFinish = OnVideoAdsEnd;
				break;
			default:
				SetAdsToGemEnable(false);
				break;
		}

		// se_play is false so the first sync makes no click sound.
		UpdateBuyButton(false);

		// Leaves the looping track alone if it is already playing.
		if (!Sound.player.IsPlaying("amachamusic_bird"))
		{
			Sound.player.Play("amachamusic_bird", 0.65f, 1.0f, true);
		}

		var eventName = "Shop";
		var parameters = new Dictionary<string, object> {	
			{"Visit", 1},
		};
		ElnebexAnalytics.CustomEvent(eventName, parameters);

	}

	/// <summary>
	/// Position among the buyable entries of AvatarInfo.ItemList, as the shop lays them out; 0 when
	/// no entry matches.
	/// </summary>
	int GetIndexFromAvatarId(int avatarId)
	{
		int index = 0;
		foreach (var item in AvatarInfo.ItemList)
		{
			if (!item.Value.buyable)
			{
				continue;
			}
			if (item.Key == avatarId)
			{
				return index;
			}
			index++;
		}
		return 0;
	}

	// Update is called once per frame
	void Update()
	{
		float center = (float)Screen.width * 0.5f;

		foreach (var item in m_ItemList)
		{
			GameObject scalerObject;

			if (!m_ItemScaler.TryGetValue(item.Key, out scalerObject))
			{
				continue;
			}

			RectTransform rt =	scalerObject.GetComponent<RectTransform>();

			// Items whose viewport x lies outside -0.2 to 1.2 keep their last scale.
			Vector3 pos = Camera.main.WorldToViewportPoint( rt.position );

			if (pos.x < -0.2f || 1.2f < pos.x)
			{
				continue;
			}

			// Distance is measured in world units from x 0, not from the viewport.
			float distance = Mathf.Abs( 0.0f - rt.position.x);


			float scaler = ( unselectDistance - distance) / unselectDistance;

			// E.g. at 96 units, scaler = (192-96)/192 = 0.5 and scale = 0.5*0.6+0.4 = 0.7. At 192
			// or more units the scaler clamps to 0, giving 0.4.
			float scale = Mathf.Max(0.0f, scaler) * (1.0f - unselectScale) + unselectScale;
			
			rt.SetLocalScale(scale, scale, 1);


		}

		// Runs every frame, so page changes from scrolling play the click sound.
		UpdateBuyButton(true);
    }


	/// <summary>
	/// When the current index differs from m_PrevIndex, disables the previous page's button and
	/// enables the new one through UpdatePriceUI. m_PrevIndex is refreshed on every call.
	/// </summary>
	void UpdateBuyButton( bool se_play= true)
	{
		// 更新されていたらUIに反映
		if (m_PrevIndex != m_ScrollView.currentIndex)
		{
			if (se_play)
			{
				Sound.player.Play( "click1" );
			}
			var currentShopItem = m_ScrollView.currentIndexObject;
			var prevShopItem = m_ScrollView.GetContentsObjectByIndex(m_PrevIndex);

			int prev_avatarId = prevShopItem.id;
			// Ids come from each page's ShopItem, so they need no link to dictionary key order.
			int curr_avatarId = currentShopItem.id;

            // 一つ前の選択肢のロック状態
            SetItemInteractable(prev_avatarId, false);
			UpdatePriceUI(curr_avatarId);
		}

		m_PrevIndex = m_ScrollView.currentIndex;
	}

	/// <summary>
	/// Syncs an item's lock and "you" markers with UserData.savedata. Callers refresh both the old
	/// and the new equipped item so the "you" marker moves.
	/// </summary>
	void UpdateAvatarUI( int item_id)
	{
		bool unlockState = UserData.savedata.avatar_unlocked[ item_id];
		bool curAvatarState = (UserData.savedata.avatar_id == item_id);

		var itemScalerObject = m_ItemScaler[item_id];

		itemScalerObject.transform.Find("lock").gameObject.SetActive(!unlockState);
		itemScalerObject.transform.Find("you").gameObject.SetActive(curAvatarState);
	}

	/// <summary>
	/// Enables the item's button, making that page clickable.
	/// </summary>
	void UpdatePriceUI( int item_id)
	{
		bool unlockState = UserData.savedata.avatar_unlocked[ item_id];
        SetItemInteractable(item_id, true);
	}

	void SetItemInteractable( int item_id, bool enable)
	{
		var item = m_ItemList[item_id];
		// Toggles the first Button found under the item root.
		var button = item.GetComponentInChildren<Button>();
		button.interactable = enable;
	}

	void SetAdsToGemEnable( bool enable)
	{
		// Find by path returns only active objects, so the root must be active when this runs.
		GameObject parent = GameObject.Find("Canvas/ads_to_gem_root");
		parent.SetActive(enable);
	}

	void OnApplicationPause(bool pause)
	{
		// アプリを一時停止
        if (!pause)
		{
			if (se_request == true) {
				Sound.player.Play("soundeffectlab__decision24");
				se_request = false;
			}
        }
	}

	public void ShowNetworkNotice()
	{
		PlatformDialog.SetButtonLabel("OK", null);
		// The empty callback means OK only closes the dialog.
		PlatformDialog.Show("Network error.", PlatformDialog.Type.SubmitOnly, () =>
		{

		}, null);
	}

	/// <summary>
	/// Text defaults to English and is replaced for Japanese, Spanish and French. Confirming opens
	/// url and sets se_request; with unlock true it also unlocks, equips, refreshes, saves and logs
	/// Open and Set events. Cancel does nothing.
	/// </summary>
	public void ShowStoreJumpDialog( int avatar_id, string url, bool unlock = false)
	{
        string description = "Will you check this App?";
        string ok = "Yes!";
        string cancel = "No";
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Japanese:	// 日本語
                description = "【勇者いただきデリーシャス】好評配信中です！ストアで見てみませんか？";
                ok = "見にいく！";
                cancel = "いかない";
                break;
			case SystemLanguage.Spanish:	// スペイン語
				description = "Va a comprobar esta aplicación?";
				ok = "¡Adelante!";
				cancel = "No";
				break;
			case SystemLanguage.French:	// フランス語
				description = "Voulez -vous vérifier cette appli?";
				ok = "Oui";
				cancel = "Non";
				break;
		}
		PlatformDialog.SetButtonLabel(ok, cancel);
		PlatformDialog.Show(description, PlatformDialog.Type.OKCancel, () =>
		{
			se_request = true;
			Application.OpenURL(url);
			if (unlock)
				{
					// Read when the player confirms, so it is whichever avatar is equipped at that
					// moment.
					int	prev_item_id = UserData.I().avatarId;

					UserData.I().UnlockAvatar(avatar_id);
					UserData.I().SetAvatar(avatar_id);
					UpdateAvatarUI( prev_item_id);
					UpdateAvatarUI( avatar_id);
					UpdatePriceUI( avatar_id);
					SingletonMono<UserData>.I().Save();
			
					var eventName1 = "Avatar";
					var parameters1 = new Dictionary<string, object> {	
						{"Open", avatar_id},
					};
					ElnebexAnalytics.CustomEvent(eventName1, parameters1);

					var eventName2 = "Avatar";
					var parameters2 = new Dictionary<string, object> {	
						{"Set", avatar_id},
					};
					ElnebexAnalytics.CustomEvent(eventName2, parameters2);

				}
		},()=>
		{
		});
	}

	/// <summary>
	/// Ignored while the scroll view moves. For a locked item, the price decides the path. For an
	/// unlocked item, the click equips it, and storeJump items also reopen the store dialog.
	/// </summary>
	public void OnBuy(int item_id)
	{
		if (!m_ScrollView.isStabled)
		{
			return;
		}
		// Input is blocked here and re-enabled by the last line of the method.
		UISupport.SetCanvasRaycasterEnable(false);

		GameObject itemObject;

		if (!m_ItemList.TryGetValue(item_id, out itemObject))
		{
			return;
		}

		// Kept so the old item's "you" marker can be cleared after equipping.
		int	prev_item_id = UserData.I().avatarId;

		int	bought_item_id = item_id;

        bool unlock = UserData.I().IsAvatarUlocked( bought_item_id);

        if ( false==unlock )
        {
            bool success = false;
            AvatarInfo.ItemData item = AvatarInfo.Get( bought_item_id);
            AvatarInfo.Price price = item.price;
            switch ( price )
            {
                case AvatarInfo.Price.facebookLike:
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        // Counts as success right after opening the page; se_request delays the
                        // sound until OnApplicationPause sees the resume.
                        URLSupport.JumpToFacebook();
                        {
                            var eventName1 = "Facebook";
                            var parameters1 = new Dictionary<string, object> {	
                                {"FromShop", 1},
                            };
                            ElnebexAnalytics.CustomEvent(eventName1, parameters1);
                        }
                        success = true;
						se_request = true;
                    }
                    else
                    {
                        Sound.player.Play("kurage_kosho__button56");
                        ShowNetworkNotice();
                    }
                } break;
                case AvatarInfo.Price.twitterFollow:
                {
                    // Unlocks with no network check or page visit, so the app stays in front and the
                    // sound plays at once.
                    success = true;
					Sound.player.Play("soundeffectlab__decision24");
                } break;
                case AvatarInfo.Price.storeJump:
                {
                    // success stays false here; the store dialog's OK callback does the unlock
                    // through unlock = true.
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        switch (Application.platform)
                        {
                            case RuntimePlatform.IPhonePlayer:
                            {
                                ShowStoreJumpDialog(bought_item_id, item.url_iOS, true);
                            } break;
                            // Every platform other than iPhone gets the Android URL.
                            default:
                            {
                                ShowStoreJumpDialog(bought_item_id, item.url_Android, true);
                            } break;
                        }
                    }
                    else
                    {
                        Sound.player.Play("kurage_kosho__button56");
                        ShowNetworkNotice();
                    }
                } break;
                default:
                { // 購入
                    // The price value doubles as the gem cost, e.g. price 300 needs 300 gems.
                    // Otherwise the failure sound plays and nothing unlocks.
                    if (UserData.I().GetUserGemCount() >= (int)price)
                    {
                        success = true;
                        SingletonMono<UserData>.I().ConsumeUserGem((uint)price);
                        UpdateUserGemUI(false);
                    
						Sound.player.Play("soundeffectlab__decision24");
					}
                    else
                    {
                        Sound.player.Play("kurage_kosho__button56");
                    }
                } break;
            }

            if ( success)
            {
                // UpdateAvatarUI reads UserData.savedata, so it runs after UnlockAvatar and
                // SetAvatar.
                SingletonMono<UserData>.I().UnlockAvatar(bought_item_id);
                SingletonMono<UserData>.I().SetAvatar(bought_item_id);
                UpdateAvatarUI( prev_item_id);
                UpdateAvatarUI( bought_item_id);
                UpdatePriceUI( bought_item_id);
                SingletonMono<UserData>.I().Save();
			
				var eventName1 = "Avatar";
				var parameters1 = new Dictionary<string, object> {	
					{"Open", bought_item_id},
				};
				ElnebexAnalytics.CustomEvent(eventName1, parameters1);

				var eventName2 = "Avatar";
				var parameters2 = new Dictionary<string, object> {	
					{"Set", bought_item_id},
				};
				ElnebexAnalytics.CustomEvent(eventName2, parameters2);

			}
        }
        else
        {   // アンロック済み
            // Unlocked but not equipped: equips it at once. storeJump items also show the dialog,
            // without the unlock path.
            if ( item_id!=UserData.I().avatarId)
            {
                AvatarInfo.ItemData item = AvatarInfo.Get( bought_item_id);
                if ( item.price==AvatarInfo.Price.storeJump)
                { // 購入
                    switch (Application.platform)
                    {
                        case RuntimePlatform.IPhonePlayer:
                        {
                            ShowStoreJumpDialog( item_id, item.url_iOS);
                        } break;
                        default:
                        {
                            ShowStoreJumpDialog( item_id, item.url_Android);
                        } break;
                    }
                }
                else
                {
                
                }
	            // Runs for every price type, after any dialog has been shown.
	            Sound.player.Play("soundeffectlab__decision23");
                SingletonMono<UserData>.I().SetAvatar(bought_item_id);
                UpdateAvatarUI( prev_item_id);
                UpdateAvatarUI( bought_item_id);
                SingletonMono<UserData>.I().Save();

				var eventName2 = "Avatar";
				var parameters2 = new Dictionary<string, object> {	
					{"Set", bought_item_id},
				};
				ElnebexAnalytics.CustomEvent(eventName2, parameters2);

			}
            else
            {   // クリックした装備が装備中の場合
                // Already equipped: only storeJump items react, by reopening the store dialog
                // without changing the avatar.
                if (item_id == UserData.I().avatarId)
                {
                    AvatarInfo.ItemData item = AvatarInfo.Get(bought_item_id);
                    if (item.price == AvatarInfo.Price.storeJump)
                    {   // 購入
                        switch (Application.platform)
                        {
                            case RuntimePlatform.IPhonePlayer:
                                {
                                    ShowStoreJumpDialog(item_id, item.url_iOS);

                                }
                                break;
                            default:
                                {
                                    ShowStoreJumpDialog(item_id, item.url_Android);
                                }
                                break;
                        }
                    }
                    else
                    {

                    }

                }
            }
        }
		UISupport.SetCanvasRaycasterEnable(true);
	}

	public void OnBackButton()
	{
		// Blocks further input before starting the Title scene load.
		UISupport.SetCanvasRaycasterEnable(false);
		Sound.player.Play( "click1" );
		SceneLoader.LoadAsyncTransitionImmediately("Title");
	}

	public void OnPlayButton()
	{
		// Blocks further input before starting the StageSelect scene load.
		UISupport.SetCanvasRaycasterEnable(false);
		Sound.player.Play( "soundeffectlab__decision23" );
		SceneLoader.LoadAsyncTransitionImmediately("StageSelect");
	}

    public void OnAdsToGem()
    {
        // Raycasting stays off until OnVideoAdsEnd re-enables it.
        UISupport.SetCanvasRaycasterEnable(false);
        m_VideoAds.Play( 1);
		Sound.player.Play( "click1" );
    }
}
