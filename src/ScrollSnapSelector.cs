using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps the horizontal ScrollRect beside it to whole pages, one content child per page. When the
/// scroll is left between pages it moves to the nearest page over a few frames.
/// </summary>
public class ScrollSnapSelector : MonoBehaviour
{
	// Seconds a one-page move takes.
	private const float PageMoveSec = 0.1f;
	// The content's pixel position does not give the page value back exactly.
	private const float Epsilon = 0.0001f;

	private ScrollRect m_ScrollRect = null;
	// The position this left the scroll at; a different one means something else moved it.
	private float m_LastPosition = float.NaN;

	/// <summary>
	/// The page ResetView shows.
	/// </summary>
	public int hIndex { get; set; }
	public int horizontalPages { get; set; }

	/// <summary>
	/// The page nearest the scroll position.
	/// </summary>
	public int currentIndex {
		get {
			return NearestPage(m_ScrollRect.horizontalNormalizedPosition);
		}
	}

	public ShopItem currentIndexObject {
		get {
			return GetContentsObjectByIndex(currentIndex);
		}
	}

	/// <summary>
	/// At a page and not moving.
	/// </summary>
	public bool isStabled {
		get {
			float pos = m_ScrollRect.horizontalNormalizedPosition;
			return pos == m_LastPosition && Mathf.Abs(pos - PagePosition(NearestPage(pos))) <= Epsilon;
		}
	}

	/// <summary>
	/// The ShopItem on that content child; null when out of range.
	/// </summary>
	public ShopItem GetContentsObjectByIndex(int index)
	{
		Transform content = m_ScrollRect.content;
		if(index < 0 || index >= content.childCount) {
			return null;
		}
		return content.GetChild(index).GetComponent<ShopItem>();
	}

	/// <summary>
	/// Jumps to hIndex at once.
	/// </summary>
	public void ResetView()
	{
		m_ScrollRect.horizontalNormalizedPosition = PagePosition(hIndex);
		m_LastPosition = m_ScrollRect.horizontalNormalizedPosition;
	}

	private void Awake()
	{
		m_ScrollRect = GetComponent<ScrollRect>();
	}

	private void Update()
	{
		float pos = m_ScrollRect.horizontalNormalizedPosition;
		float target = PagePosition(NearestPage(pos));
		if(Mathf.Abs(pos - target) > Epsilon) {
			float speed = (horizontalPages > 1) ? 1f / (horizontalPages - 1) / PageMoveSec : 1f / PageMoveSec;
			float next = Mathf.MoveTowards(pos, target, speed * Time.deltaTime);
			if(Mathf.Abs(next - target) <= Epsilon) {
				next = target;
			}
			m_ScrollRect.horizontalNormalizedPosition = next;
			pos = m_ScrollRect.horizontalNormalizedPosition;
		}
		m_LastPosition = pos;
	}

	private float PagePosition(int index)
	{
		if(horizontalPages <= 1) {
			return 0;
		}
		return (float)index / (horizontalPages - 1);
	}

	private int NearestPage(float position)
	{
		if(horizontalPages <= 1) {
			return 0;
		}
		int index = Mathf.RoundToInt(position * (horizontalPages - 1));
		return Mathf.Clamp(index, 0, horizontalPages - 1);
	}
}
