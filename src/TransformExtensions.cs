using UnityEngine;

/// <summary>
/// Setters for one component of a Transform's position, scale or rotation.
/// </summary>
public static class TransformExtensions
{
	public static void SetLocalScaleX(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}

	public static void SetLocalScale(this Transform transform, float x, float y, float z)
	{
		transform.localScale = new Vector3(x, y, z);
	}

	public static void SetLocalPositionX(this Transform transform, float x)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}

	public static void SetPosition(this Transform transform, float x, float y, float z)
	{
		transform.position = new Vector3(x, y, z);
	}

	public static void AddEulerAnglesZ(this Transform transform, float z)
	{
		Vector3 angles = transform.eulerAngles;
		angles.z += z;
		transform.eulerAngles = angles;
	}

	/// <summary>
	/// Sets the parent keeping the local position, rotation and scale, as UI items need.
	/// </summary>
	public static void SafeSetParent(this Transform transform, Transform parent)
	{
		transform.SetParent(parent, false);
	}
}
