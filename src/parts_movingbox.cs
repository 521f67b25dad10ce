/*
 * Stage part that has its shadow rebuilt every frame, optionally starts at a random Z rotation
 * between 0 and 90 degrees, and deactivates itself once it falls below y = -1500.
 */
using UnityEngine;

[RequireComponent( typeof(AutoShadowSprite) )]
public class parts_movingbox : parts_base
{
	public bool		random_rotate = true;
	
	public override float	GetJumpableDegree()
	{
		return 90.0f;
	}
	void Start()
	{
		AutoShadowSprite	shadow = GetComponent<AutoShadowSprite>();
		if( shadow != null )
		{
			shadow.LocalMovingObject = true;
		}
		if( random_rotate )
			transform.rotation = Quaternion.AngleAxis( Random.Range( 0.0f, 90.0f ), Vector3.forward );
	}
	void Update()
	{
		if( transform.position.y < -1500.0f )
			gameObject.SetActive( false );
	}

}
