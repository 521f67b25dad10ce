/*
 * Stage part that turns about Z at speed_degree_per_sec, either orbiting a pivot object's position
 * or spinning in place. If no pivot is assigned, a child named rotaion_pivot is used and detached
 * to the scene root. Shadows on this object and its children are marked for per-frame rebuilding.
 */
using UnityEngine;

[RequireComponent(typeof(AutoShadowSprite))]
public class parts_rotate : parts_base
{
	[SerializeField]
	private GameObject	pivot;
	public float	speed_degree_per_sec = 30.0f;
	
	private	Quaternion	defaultRotate;
	
	public override float	GetJumpableDegree()
	{
		return 90.0f;
	}

	void Start()
	{
		defaultRotate = transform.localRotation;
		
		if( pivot == null )
		{
			Transform	piv_child = gameObject.transform.Find( "rotaion_pivot" );
			if( piv_child != null )
			{
				pivot				= piv_child.gameObject;
				// Detaching while keeping the world position fixes the orbit centre, so it no
				// longer moves with the rotating part.
				piv_child.transform.SetParent( null, true );
				piv_child .hideFlags |= HideFlags.HideInHierarchy;
			}
		}
		AutoShadowSprite	shadow = GetComponent<AutoShadowSprite>();
		if( shadow != null )
		{
			shadow.LocalMovingObject = true;
		}
		AutoShadowSprite[]	childShadows	= GetComponentsInChildren<AutoShadowSprite>();
		foreach( var cs in childShadows )
		{
			cs.LocalMovingObject	= true;
		}

		if( pivot != null )
		{
			// isKinematicOnTouching is set only when the part orbits a pivot.
			isKinematicOnTouching	= true;
		}
	}

	void Update()
	{
		float	angle	= Time.deltaTime * speed_degree_per_sec;
		if( pivot != null )
		{
			transform.RotateAround( pivot.transform.position, Vector3.forward, angle );
			// After RotateAround, the starting orientation is restored, so the part travels around
			// the circle without changing its facing.
			transform.localRotation	= defaultRotate;
		}
		else
		{
			transform.AddEulerAnglesZ( angle );
		}
	}
}
