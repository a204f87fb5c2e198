/*
 * Collects debug strings and draws them with Unity's immediate-mode GUI. AddOneTime queues
 * messages that expire after a given number of seconds, and AddPos queues messages at fixed
 * positions that stay until Clear. Exec draws both each time it is called during a GUI pass. The
 * instance is created and dropped explicitly, and calls to the adding and drawing methods compile
 * away unless UNITY_EDITOR or BATTLECORE_DEBUG is defined.
 */
namespace ZalviDor.BattleCore {
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;

	/// <summary>
	/// デバッグテキスト表示管理クラス。
	/// </summary>
	public class DebugTextManager {
		private class OneTimeData {
			public float  time;
			public Color  col;
			public string str;
		}
		private class PosData {
			public float  x;
			public float  y;
			public Color  col;
			public string str;
		}

		private List< OneTimeData	> m_oneTimeData	= new List< OneTimeData	>();
		private List< PosData		> m_posData		= new List< PosData		>();
		/// <summary>
		/// Time.time of the previous Exec. It stays negative until the first call, which only
		/// starts the clock.
		/// </summary>
		private float m_last_time	= -1f;

		/// <summary>
		/// インスタンスを保持する変数。
		/// </summary>
		private static DebugTextManager s_instance;

		private DebugTextManager() {
		}

		public static void CreateInstance() {
			if (s_instance == null) {
				s_instance = new DebugTextManager();
			}
		}

		/// <summary>
		/// 唯一のインスタンスを格納した変数のプロパティ
		/// </summary>
		public static DebugTextManager GetInstance() {
			return s_instance;
		}


		public static void DeleteInstance()
		{
			s_instance = null;
		}

		[Conditional( "UNITY_EDITOR" )]
		[Conditional( "BATTLECORE_DEBUG" )]
		public void AddOneTime( float time, DebugColor col, string str ) {
			OneTimeData data = new OneTimeData();
			data.time = time;
			data.str = str;
			Color color;
			// Each channel of the debug color is divided by 255, so 255 maps to 1 and 128 to about
			// 0.5.
			color.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
			color.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
			color.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
			color.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
			data.col = color;
			m_oneTimeData.Add( data );
		}

		[Conditional( "UNITY_EDITOR" )]
		[Conditional( "BATTLECORE_DEBUG" )]
		public void AddPos( float x, float y, DebugColor col, string str ) {
			PosData data = new PosData();
			data.x = x;
			data.y = y;
			data.str = str;
			Color color;
			color.r = DebugFuncs.GetRedFromDebugColor( col ) / 255f;
			color.g = DebugFuncs.GetGreenFromDebugColor( col ) / 255f;
			color.b = DebugFuncs.GetBlueFromDebugColor( col ) / 255f;
			color.a = DebugFuncs.GetAlphaFromDebugColor( col ) / 255f;
			data.col = color;
			m_posData.Add( data );
		}

		[Conditional( "UNITY_EDITOR" )]
		[Conditional( "BATTLECORE_DEBUG" )]
		public void Clear() {
			// Only positioned messages are cleared; timed ones leave by expiring in Exec.
			m_posData.Clear();
		}

		[Conditional( "UNITY_EDITOR" )]
		[Conditional( "BATTLECORE_DEBUG" )]
		public void Exec() {
			//描画位置計算
			float offsetY;
			if( Camera.main == null ) {
				offsetY = Screen.height + 32;
			} else {
				Rect viewportRect = Camera.main.rect;
				// Viewport yMin is a 0 to 1 fraction, so a camera rect starting at 0.1 on a
				// 1080-pixel screen gives 108 + 32 = 140.
				offsetY = viewportRect.yMin * Screen.height + 32.0f;
			}

			//ビューポートの大きさに合わせてグループを描画
			Rect viewportGroupRect = new Rect( 32.0f, offsetY, Screen.width - 32, Screen.height - offsetY );
			GUI.BeginGroup( viewportGroupRect );
			GUIStyle fontStyle = new GUIStyle( GUI.skin.label );
			fontStyle.fontSize = 20;
			float total_height = 0;

			// OneTime
			foreach( OneTimeData data in m_oneTimeData ) {
				if( data.time <= 0 ) {
					continue;
				}
				GUIContent guiContent = new GUIContent( data.str );
				GUIStyle style = new GUIStyle( fontStyle );
				float current_height = style.CalcHeight( guiContent, Screen.width );
				// Each label is drawn twice: first in black one pixel down and right as a shadow,
				// then in its own color on top.
				Rect rect = new Rect( 1, total_height + 1, Screen.width, current_height );
				style.normal.textColor = UnityEngine.Color.black;
				GUI.Label( rect, guiContent, style );
				rect = new Rect( 0, total_height, Screen.width, current_height );
				style.normal.textColor = new UnityEngine.Color( data.col.r, data.col.g, data.col.b, data.col.a );
				GUI.Label( rect, guiContent, style );
				// Timed messages stack downward in list order by their measured heights.
				total_height += current_height;
			}
			if( m_last_time >= 0 ) {
				// Lifetimes shrink by the real time between Exec calls, not per frame; a 2 s
				// message drawn at Time.time 10 and again at 10.5 has 1.5 s left.
				float dt = Time.time - m_last_time;
				for( int i = 0 ; i < m_oneTimeData.Count ; i++ ) {
					m_oneTimeData[ i ].time -= dt;
				}
				m_last_time = Time.time;
			} else {
				m_last_time = Time.time;
			}
			// Entries are dropped after drawing, so a message added with zero or negative time is
			// removed without being shown.
			m_oneTimeData.RemoveAll( ( it ) => it.time <= 0 );

			// Pos
			foreach( PosData data in m_posData ) {
				GUIContent guiContent = new GUIContent( data.str );
				GUIStyle style = new GUIStyle( fontStyle );
				float current_height = style.CalcHeight( guiContent, Screen.width );
				// x and y are relative to the viewport group, not to the screen.
				Rect rect = new Rect( data.x+1, data.y+1, Screen.width, current_height );
				style.normal.textColor = UnityEngine.Color.black;
				GUI.Label( rect, guiContent, style );
				rect = new Rect( data.x, data.y, Screen.width, current_height );
				style.normal.textColor = new UnityEngine.Color( data.col.r, data.col.g, data.col.b, data.col.a );
				GUI.Label( rect, guiContent, style );
			}
			GUI.EndGroup();
		}
	}
}
