/*
 * Stage part held at its starting world position by resetting its Rigidbody2D's transform every
 * frame, and optionally moved to the stage_parts_unhit layer. Only the position is reset, so
 * rotation is left free.
 */
using UnityEngine;

[RequireComponent( typeof(AutoShadowSprite) )]
public class parts_rotbar : parts_base
{
	public bool 		isIntersectionWithStageParts = true;
	
	private Vector3		DefaultPosition;
	private Rigidbody2D	m_RigidBody		= null;
	
	public override float	GetJumpableDegree()
	{
		return 90.0f;
	}
	
	void Start()
	{
		DefaultPosition		= transform.position;
		m_RigidBody			= GetComponent( typeof( Rigidbody2D ) ) as Rigidbody2D;
		if( !isIntersectionWithStageParts )
		{
			gameObject.layer	= LayerMask.NameToLayer( "stage_parts_unhit" );
		}
	}
	
	void Update()
	{
		m_RigidBody.transform.position	= DefaultPosition;
	}
}
