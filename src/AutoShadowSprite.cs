/*
 * Builds a flat four-vertex shadow quad for a 2D part from its PolygonCollider2D, stretched away
 * from the part along a fixed light direction. The direction is straight down rotated by
 * LightDegree about Z, scaled by ShadowDistance into EndPointOffset. Each build takes the two
 * collider points that lie farthest apart across the light beam and pushes copies of them along
 * the offset to form the far edge. Parts marked LocalMovingObject rebuild their vertices every
 * frame. The shadow object is destroyed on disable and the mesh on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class AutoShadowSprite : MonoBehaviour
{
	public enum AspectAvailable
	{
		Always,
		Require16_10,
		Require4_3,
	};

	/// <summary>
	/// Each ratio is the short side over the long side, compared against width/height, so these
	/// limits apply to portrait screens.
	/// </summary>
	private const float fAspect16_9	= 9f / 16f;
	private const float fAspect16_10= 10f / 16f;
	private const float fAspect4_3	= 3f / 4f;
	
	/// <summary>
	/// The light degree.
	/// </summary>
	public static float	LightDegree				= 34.0f;	//34=close pattern,33=default pattern,16..5=far pattern(must set with ShadowDistance)
	public static float	LightDegree_gyro		= 16.0f;	//pre-shake ( don't use!)
	
	private float		ShadowDistance				= 1300.0f;
	private float		PosZ						= 100.0f;
	
	private static Color		shadowColor			= new Color( 43/255.0f, 139/255.0f, 131/255.0f, 1.0f );
	private static Material		shadowMat;
	
	/// <summary>
	/// Determines whether this instance has local moving.
	/// </summary>
	public bool			LocalMovingObject		= false;
	
	public AspectAvailable		m_AspectAvailable;
	
	private Vector3		EndPointOffset;
	private Quaternion	rayRot;
	private Quaternion	rayRotInv;
	
	private Mesh		shadowMesh;
	private GameObject	my_shadow_object;
	private GameObject	container;
	
	private List<Vector3>	verts	= new List<Vector3>();
	
	void OnDisable()
	{
		if( my_shadow_object )
			Destroy( my_shadow_object );
	}

	void OnDestroy()
	{
		// The mesh made in Start is not an asset, so it goes with this part.
		if( shadowMesh )
			Destroy( shadowMesh );
	}

	/// <summary>
	/// At 1080x1920 the aspect is 0.5625, below 0.625, so a Require16_10 part is disabled; at
	/// 1200x1920 it is exactly 0.625 and stays.
	/// </summary>
	private bool isOutOfScreen()
	{
		float	width	= Screen.width;
		float	height	= Screen.height;
		float	aspect	= width / height;
		
		switch( m_AspectAvailable )
		{
		case AspectAvailable.Always:
			return false;
		case AspectAvailable.Require16_10:
			if( aspect >= fAspect16_10 )
				return false;
			Debug.Log( "disabled.(Require16_10 parts)" );
			break;
		case AspectAvailable.Require4_3:
			if( aspect >= fAspect4_3 )
				return false;
			Debug.Log( "disabled.(Require4_3 parts)" );
			break;
		default:
			return false;
		}
		return true;
	}
	
	void Start()
	{
		// One built-in material is loaded once and shared by every shadow through the static
		// field.
		if( shadowMat == null )
			shadowMat	= Resources.GetBuiltinResource(typeof(Material), "Sprites-Default.mat") as Material;

		// Deactivating here happens before any shadow object exists, so OnDisable has nothing to
		// destroy.
		if( isOutOfScreen() )
		{
			gameObject.SetActive( false );
			return;
		}
		
		// EndPointOffset and rayRotInv must exist before UpdateVertices runs. They are computed
		// only here, so later LightDegree changes affect only parts started afterwards.
		UpdateShadowEndPoint();

		GameObject	shadow_object	= new GameObject( "auto_shadow" );
		my_shadow_object	= shadow_object;
		my_shadow_object.tag= "Shadow";
		MeshFilter	shadow_filter	= shadow_object.AddComponent<MeshFilter>();
		MeshRenderer	shadow_renderer	= shadow_object.AddComponent<MeshRenderer>();
		shadow_renderer.sharedMaterial = shadowMat;
		shadowMesh				= new Mesh();
		shadow_filter.mesh		= shadowMesh;
		shadowMesh.name			= "shadow";
		shadowMesh.MarkDynamic();
		
		// shadowMesh must be assigned before this call. Triangles 0,1,2 and 1,3,2 join the near
		// edge (0,1) to the far edge (2,3).
		UpdateVertices();
		List<Color>	colors	= new List<Color>{ shadowColor,shadowColor,shadowColor,shadowColor };
		shadowMesh.colors		= colors.ToArray();
		Vector2[]	uvs			= new Vector2[4];
		uvs[0]					= new Vector2( 0, 0 );
		uvs[1]					= new Vector2( 1, 0 );
		uvs[2]					= new Vector2( 0, 1 );
		uvs[3]					= new Vector2( 1, 1 );
		shadowMesh.uv			= uvs;
		int[]	tris			= new int[]{ 0,1,2, 1,3,2 };
		shadowMesh.triangles	= tris;
		
		RecalcShadowDistance();
	}

	/// <summary>
	/// This only resets the field; EndPointOffset keeps its value until UpdateShadowEndPoint runs
	/// again.
	/// </summary>
	private void RecalcShadowDistance()
	{
		ShadowDistance	= 1300.0f;
	}
	
	void Update ()
	{
		if( LocalMovingObject )
		{
			RecalcShadowDistance();
			UpdateVertices();
		}
	}
	
	float gyroLightDegree
	{
		get{
			return 0.0f;
		}
	}

	//UIで上書きされたらいやだなー
	private void UpdateShadowEndPoint()
	{
		// With LightDegree 34, rotating (0,-1) gives about (0.559, -0.829); times 1300 that is
		// about (727, -1078).
		Vector3		down		= new Vector3( 0.0f, -1, 0.0f );
		rayRot				= Quaternion.AngleAxis( LightDegree + gyroLightDegree, Vector3.forward );
		EndPointOffset		= down;
		EndPointOffset		= rayRot * EndPointOffset;
		EndPointOffset		*= ShadowDistance;

		rayRotInv			= Quaternion.Inverse( rayRot );
	}
	
	private void UpdateVertices()
	{
		// These sentinels are replaced by real points; for max, the first point always replaces
		// the -99999 start.
		Vector2		minKey	= new Vector2( 99999,-99999 ),
					min		= new Vector2( 99999,-99999 ),
					maxKey	= new Vector2( -99999,-99999 ),
					max		= new Vector2( -99999,-99999 );
	
		PolygonCollider2D	polygon	= GetComponent<PolygonCollider2D>();
		
		for( int idx = 0; idx < polygon.points.Length; ++idx )
		{
			Vector2	p		= (Vector2)( polygon.transform.TransformPoint( polygon.points[ idx ] ) );
			p.x	+= polygon.offset.x;
			p.y	+= polygon.offset.y;
			
			// In the inverse-rotated frame the light runs along -y, so rotated x measures position
			// across the beam. The smallest and largest x are the silhouette edges, and ties keep
			// the point with the larger rotated y.
			Vector2	rp		= rayRotInv * p;
			if( minKey.x > rp.x )
			{
				minKey	= rp;
				min		= p;
			}
			else if( minKey.x == rp.x )
			{
				if( minKey.y < rp.y )
				{
					minKey	= rp;
					min		= p;
				}
			}
			
			if( maxKey.x < rp.x )
			{
				maxKey	= rp;
				max		= p;
			}
			else if( maxKey.x == rp.x )
			{
				if( maxKey.y < rp.y )
				{
					maxKey	= rp;
					max		= p;
				}
			}
		}
		
		Vector3	vertMin			= new Vector3( min.x, min.y, PosZ );
		Vector3	vertMax			= new Vector3( max.x, max.y, PosZ );
		
		Vector3		end			= vertMin + EndPointOffset;
		Vector3		endMax		= vertMax + EndPointOffset;
		
		// Adding the offset could change z, so both far corners are put back in the near edge's
		// plane.
		end.z			= PosZ;
		endMax.z		= PosZ;
		
		// The first build adds four vertices; later builds overwrite the same list in place and
		// push it with SetVertices.
		if( verts.Count == 0 )
		{
			verts.Add( vertMin );
			verts.Add( vertMax );
			verts.Add( end );
			verts.Add( endMax );
			shadowMesh.vertices	= verts.ToArray();
		}
		else
		{
			verts[0]	= vertMin;
			verts[1]	= vertMax;
			verts[2]	= end;
			verts[3]	= endMax;
			shadowMesh.SetVertices( verts );
		}
	}
}
