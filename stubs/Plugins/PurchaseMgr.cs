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
			Debug.Log("Store: purchase " + m_Item + " not made");
		}
		if(isRestoring) {
			isRestoring = false;
			restoreState = RestoreState.Nop;
			Debug.Log("Store: nothing to restore");
		}
	}
}
