/*
 * Keeps a single manager that spawns debug shapes from four prefabs and tracks them so Clear can
 * destroy them together. GetInstance returns null until CreateInstance runs, and later
 * CreateInstance calls keep the first instance and its prefabs. DeleteInstance only drops the
 * reference, so Clear must run first to remove spawned objects. Every drawing method is marked
 * Conditional, so calls to it vanish unless BATTLECORE_DEBUG or UNITY_EDITOR is defined at the
 * call site. 3D shapes take battle-space vectors whose x is mirrored into Unity space; 2D shapes
 * take screen coordinates that the main camera turns into world points.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

#pragma warning disable 219
namespace ZalviDor.BattleCore
{
	// 描画オブジェクト管理マネージャ
	// En; Drawing object management manager
	public class DebugDrawManager
	{
		/// <summary>
		/// Set once by CreateInstance and cleared by DeleteInstance; null means no manager exists.
		/// </summary>
		static private DebugDrawManager s_instance;
	
		public static void CreateInstance( UnityEngine.GameObject line_prefab, UnityEngine.GameObject sphere_prefab,
											UnityEngine.GameObject cylinder_prefab, UnityEngine.GameObject box_prefab )
		{
			if( s_instance == null )
			{
				s_instance = new DebugDrawManager( line_prefab, sphere_prefab, cylinder_prefab, box_prefab );
			}
		}
		public static DebugDrawManager GetInstance()
		{
			return s_instance;
		}
		public static void DeleteInstance()
		{
			s_instance = null;
		}

		private DebugDrawManager( UnityEngine.GameObject line_prefab, UnityEngine.GameObject sphere_prefab,
								UnityEngine.GameObject cylinder_prefab, UnityEngine.GameObject box_prefab )
		{
			m_line_prefab = line_prefab;
			m_sphere_prefab = sphere_prefab;
			m_cylinder_prefab = cylinder_prefab;
			m_box_prefab = box_prefab;
		}

		[Conditional("BATTLECORE_DEBUG")]
		[Conditional("UNITY_EDITOR")]
		public void Clear()
		{
			// Renderer.materials returns per-object material instances, so those are destroyed
			// along with each object. The list is then emptied so later adds start fresh.
			foreach( UnityEngine.GameObject o in m_drawobj_data )
			{
				foreach( UnityEngine.Material m in o.GetComponent<UnityEngine.Renderer>().materials )
				{
					UnityEngine.Object.Destroy( m );
				}

				UnityEngine.LineRenderer l = o.GetComponent<UnityEngine.LineRenderer>();
				if( l != null )
				{
					foreach( UnityEngine.Material m in l.materials )
					{
						UnityEngine.Object.Destroy( m );
					}
				}

				UnityEngine.Object.Destroy( o );
			}
			m_drawobj_data.Clear();
		}

		[Conditional("BATTLECORE_DEBUG")]
		[Conditional("UNITY_EDITOR")]
		public void AddLine( Vector p0, Vector p1, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_line_prefab ) as UnityEngine.GameObject;
			UnityEngine.LineRenderer l = drawobj.GetComponent<UnityEngine.LineRenderer>();

			if( l != null )
			{
				// Negating x maps battle-space points into Unity space, as the other 3D methods
				// do: (3, 1, 2) is drawn at (-3, 1, 2).
				l.SetPosition( 0, new UnityEngine.Vector3( -p0.x, p0.y, p0.z ) );
				l.SetPosition( 1, new UnityEngine.Vector3( -p1.x, p1.y, p1.z ) );

				UnityEngine.Color c;
				// DebugColor channels are divided by 255 to reach Unity's 0–1 range, so a channel
				// of 128 becomes about 0.502.
				c.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
				c.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
				c.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
				c.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
				l.startColor = c;
				l.endColor = c;

				m_drawobj_data.Add( drawobj );
			}
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("BATTLECORE_DEBUG")]
		public void AddSphere( Vector center, Vector scale, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_sphere_prefab ) as UnityEngine.GameObject;
			drawobj.transform.position = new UnityEngine.Vector3( -center.x, center.y, center.z );
			// Scale is doubled, so (0.5, 0.5, 0.5) yields a localScale of (1, 1, 1).
			drawobj.transform.localScale = new UnityEngine.Vector3( scale.x * 2, scale.y * 2, scale.z * 2 );

			UnityEngine.Color col_a;
			col_a.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
			col_a.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
			col_a.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
			col_a.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
			// The colour goes into the emission property only when the material has one; otherwise
			// the prefab's look stays.
			if( drawobj.GetComponent<UnityEngine.Renderer>().material.HasProperty( "_EmissionColor" ) )
			{
				drawobj.GetComponent<UnityEngine.Renderer>().material.SetColor( "_EmissionColor", col_a );
			}

			m_drawobj_data.Add( drawobj );
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("BATTLECORE_DEBUG")]
		public void AddCylinder( Vector center, Vector scale, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_cylinder_prefab ) as UnityEngine.GameObject;
			drawobj.transform.position = new UnityEngine.Vector3( -center.x, center.y, center.z );
			// x and z are doubled like the other shapes but y is halved, so scale (1, 4, 1) gives
			// a localScale of (2, 2, 2).
			drawobj.transform.localScale = new UnityEngine.Vector3( scale.x * 2, scale.y * 0.5f, scale.z * 2 );

			UnityEngine.Color col_a;
			col_a.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
			col_a.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
			col_a.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
			col_a.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
			if( drawobj.GetComponent<UnityEngine.Renderer>().material.HasProperty( "_EmissionColor" ) )
			{
				drawobj.GetComponent<UnityEngine.Renderer>().material.SetColor( "_EmissionColor", col_a );
			}

			m_drawobj_data.Add( drawobj );
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("BATTLECORE_DEBUG")]
		public void AddBox( ZalviDor.BattleCore.Transform transform, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_box_prefab ) as UnityEngine.GameObject;
			drawobj.transform.position = new UnityEngine.Vector3( -transform.pos.x, transform.pos.y, transform.pos.z );
			drawobj.transform.localScale = new UnityEngine.Vector3( transform.scale.x * 2, transform.scale.y * 2, transform.scale.z * 2 );
			// Mirroring x in the position goes with negating the y and z parts of the quaternion,
			// so the box's orientation mirrors the same way as its position.
			drawobj.transform.rotation = new UnityEngine.Quaternion( transform.rot.x, -transform.rot.y, -transform.rot.z, transform.rot.w );

			UnityEngine.Color col_a;
			col_a.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
			col_a.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
			col_a.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
			col_a.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
			if( drawobj.GetComponent<UnityEngine.Renderer>().material.HasProperty( "_EmissionColor" ) )
			{
				drawobj.GetComponent<UnityEngine.Renderer>().material.SetColor( "_EmissionColor", col_a );
			}

			m_drawobj_data.Add( drawobj );
		}

#region 2D-Functions

		[Conditional("UNITY_EDITOR")]
		[Conditional("BATTLECORE_DEBUG")]
		public void Add2DCircle( UnityEngine.Vector2 center, float radius, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_line_prefab ) as UnityEngine.GameObject;

			UnityEngine.LineRenderer l = drawobj.GetComponent<UnityEngine.LineRenderer>();

			if( l != null )
			{
				UnityEngine.Vector3[] vec_list = new UnityEngine.Vector3[17];
				for( int i = 0; i < 17; i++ )
				{
					// Point 16 reuses angle 0, so the 17 points trace 16 segments of 22.5° and end
					// where they began, closing the circle.
					float i_f = ( i != 16 ? i : 0 ); // 16回目のループは0(1)の値でもう1回分ループする
					float pos_x = UnityEngine.Mathf.Cos( 22.5f * i_f * UnityEngine.Mathf.Deg2Rad ) * radius + center.x;
					float pos_y = UnityEngine.Mathf.Sin( 22.5f * i_f * UnityEngine.Mathf.Deg2Rad ) * radius + center.y;

					// Each point is a screen-pixel position placed at depth 1 in front of the main
					// camera.
					vec_list[i] = UnityEngine.Camera.main.ScreenToWorldPoint( new UnityEngine.Vector3( pos_x, pos_y, 1 ) );
				}

				// The position count is set to 17 before SetPositions so the whole array is used.
				l.numPositions = 17;
				l.SetPositions( vec_list );

				UnityEngine.Color c;
				c.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
				c.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
				c.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
				c.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;

				l.startColor = c;
				l.endColor = c;
				m_drawobj_data.Add( drawobj );
			}
		}

		[Conditional("UNITY_EDITOR")]
		[Conditional("BATTLECORE_DEBUG")]
		public void Add2DBox( UnityEngine.Rect r, DebugColor col )
		{
			UnityEngine.GameObject drawobj = UnityEngine.Object.Instantiate( m_line_prefab ) as UnityEngine.GameObject;

			UnityEngine.LineRenderer l = drawobj.GetComponent<UnityEngine.LineRenderer>();

			if( l != null )
			{
				// Five corners, with the first repeated, close the outline; without a main camera
				// they stay in raw screen coordinates.
				UnityEngine.Vector3[] vec_list = {
				        new UnityEngine.Vector3( r.xMin, r.yMin, 1 ), 
				        new UnityEngine.Vector3( r.xMin, r.yMax, 1 ), 
				        new UnityEngine.Vector3( r.xMax, r.yMax, 1 ), 
				        new UnityEngine.Vector3( r.xMax, r.yMin, 1 ), 
				        new UnityEngine.Vector3( r.xMin, r.yMin, 1 )
				};

				if( UnityEngine.Camera.main )
				{
					for( int i = 0; i < vec_list.Length; i++ ) {
						vec_list[i] = UnityEngine.Camera.main.ScreenToWorldPoint( vec_list[i] );
					}
				}

				l.numPositions = vec_list.Length;
				l.SetPositions( vec_list );

				UnityEngine.Color c;
				c.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
				c.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
				c.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
				c.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;

				l.startColor = c;
				l.endColor = c;
				m_drawobj_data.Add( drawobj );
			}
		}

#endregion


		/// <summary>
		/// Holds every tracked shape until Clear destroys it.
		/// </summary>
		private List<UnityEngine.GameObject> m_drawobj_data = new List<UnityEngine.GameObject>();
		private UnityEngine.GameObject m_line_prefab;
		private UnityEngine.GameObject m_sphere_prefab;
		private UnityEngine.GameObject m_cylinder_prefab;
		private UnityEngine.GameObject m_box_prefab;
	}
}
#pragma warning restore 219
