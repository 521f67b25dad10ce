using UnityEngine;

/// <summary>
/// Plays a state on layer 0 of an Animator and tells when it has ended. layerName is put before
/// every state name (BallImg passes "Base Layer.").
/// </summary>
public class AnimatorEx
{
	private Animator m_Animator;
	private string m_LayerName;
	private string m_State = null;

	public AnimatorEx(Animator animator, string layerName = "")
	{
		m_Animator = animator;
		m_LayerName = layerName;
	}

	public void Play(string state, float speed, float normalizedTime)
	{
		m_State = m_LayerName + state;
		m_Animator.speed = speed;
		m_Animator.Play(m_State, 0, normalizedTime);
	}

	/// <summary>
	/// The state played last has reached its end.
	/// </summary>
	public bool isEnd {
		get {
			if(m_State == null) {
				return false;
			}
			AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
			return info.IsName(m_State) && info.normalizedTime >= 1f;
		}
	}

	/// <summary>
	/// The state played last has ended and no transition is running.
	/// </summary>
	public bool isStable {
		get {
			return isEnd && !m_Animator.IsInTransition(0);
		}
	}
}
