/*
 * Shared base for the parts classes: it holds a touch flag and an overridable jumpable degree of
 * 80.
 */
using UnityEngine;

public class parts_base : MonoBehaviour {
	public bool isKinematicOnTouching;

	public virtual float GetJumpableDegree() {
		return 80.0f;
	}
}
