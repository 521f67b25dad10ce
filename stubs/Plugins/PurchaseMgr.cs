// Stand-in for the in-app purchase store, which cannot run here: it answers on the next frame, and answers unpaid.
using UnityEngine;

public class PurchaseMgr : SingletonMono<PurchaseMgr>
{
	public enum ItemName {
		NoAds,
	}

	public enum RestoreState {
		Nop,
		Success,
		Failure,
	}

	/// <summary>
	/// For tests only: when true the store answers paid, so a purchase succeeds and a restore finds
	/// NoAds. Nothing in the game or the host sets it.
	/// </summary>
	public bool storeAnswersPaid = false;

	// The frame a request was made on; the store answers on a later frame.
	private int m_RequestFrame = 0;
	private ItemName m_Item;

	/// <summary>
	/// The store is ready from the first frame after this is made.
	/// </summary>
	public bool isReady { get; private set; }
	public bool isPurchasing { get; private set; }
	public bool isRestoring { get; private set; }
	public RestoreState restoreState { get; private set; }

	public void Purchase(ItemName item)
	{
		m_Item = item;
		m_RequestFrame = Time.frameCount;
		isPurchasing = true;
		Debug.Log("Store: purchase " + item);
	}

	public void Restore()
	{
		m_RequestFrame = Time.frameCount;
		isRestoring = true;
		restoreState = RestoreState.Nop;
		Debug.Log("Store: restore");
	}

	private void Awake()
	{
		CheckAlreadyExists();
	}

	private void Start()
	{
		isReady = true;
	}

	private void Update()
	{
		if(Time.frameCount <= m_RequestFrame) {
			return;
		}
		if(isPurchasing) {
			isPurchasing = false;
			if(storeAnswersPaid) {
				Grant(m_Item);
				// This store has no price list or receipt to report.
				ElnebexAnalytics.Transaction(m_Item.ToString(), 0m, "", "");
				Debug.Log("Store: purchase " + m_Item + " paid");
			} else {
				Debug.Log("Store: purchase " + m_Item + " not made");
			}
		}
		if(isRestoring) {
			isRestoring = false;
			if(storeAnswersPaid) {
				Grant(ItemName.NoAds);
				restoreState = RestoreState.Success;
				Debug.Log("Store: restored " + ItemName.NoAds);
			} else {
				restoreState = RestoreState.Nop;
				Debug.Log("Store: nothing to restore");
			}
		}
	}

	private void Grant(ItemName item)
	{
		if(item == ItemName.NoAds) {
			SingletonMono<UserData>.I().SetNoAdsFlag(true);
			SingletonMono<UserData>.I().Save();
		}
	}
}
