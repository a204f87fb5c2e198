/*
 * Drives a character model's bone transforms each frame from battle core player data. Start gets a
 * bone hierarchy array from the player interface, maps each core bone number to the child
 * Transform whose name matches getBoneName, and remembers the "movrot_hedron" object. Update then
 * copies positions, rotations and relative scales into those Transforms, pushes the fresnel color
 * to SetLight when it changes, applies any pending LOD request and shows or hides the hedron. LOD
 * requests arrive through dispatcher callbacks that RegisterLODDelegate registers and OnDestroy
 * releases.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Jalrivia.Shared.Extensions;

namespace ZalviDor.ElbeTo
{
	public class ModelTest : MonoBehaviour
	{
		public int player_no;

		private SetLight m_lightCache;
		/// <summary>
		/// Caches lazily; while no SetLight is found, GetComponent is retried on every access.
		/// </summary>
		SetLight lightCache {
			get {
				if(m_lightCache == null) {
					m_lightCache = GetComponent<SetLight>();
				}
				return m_lightCache;
			}
		}

		/// <summary>
		/// The intro and win events pin LOD 0, and the matching end events return to automatic LOD.
		/// Start does not call this method. The returned handle is kept so OnDestroy can unregister
		/// it.
		/// </summary>
		public void RegisterLODDelegate()
		{
			List<EventDelegateAssignData> event_callbacks = new List<EventDelegateAssignData>();
			event_callbacks.Add(new EventDelegateAssignData("evt_intro_self" , new EventDelegateFunction(DelegateFuncFixLOD)));
			event_callbacks.Add(new EventDelegateAssignData("evt_intro_opponent" , new EventDelegateFunction(DelegateFuncFixLOD)));
			event_callbacks.Add(new EventDelegateAssignData("evt_intro_end" , new EventDelegateFunction(DelegateFuncAutoLOD)));
			event_callbacks.Add(new EventDelegateAssignData("evt_win" , new EventDelegateFunction(DelegateFuncFixLOD)));
			event_callbacks.Add(new EventDelegateAssignData("evt_win_end" , new EventDelegateFunction(DelegateFuncAutoLOD)));

			m_hLODEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(event_callbacks);
		}


		void Start()
		{
			m_battlecore_obj = BattleCoreMain.instance;
			m_player_interface = new ZalviDor.BattleCore.BattleCorePlayerInterface(player_no);

			{
				// A two-call pattern: the first call, with a null buffer, returns the count, and
				// the second fills an array of that size. With a count of 0, no array is made and
				// UpdateModelMatrix returns at once.
				int count = m_player_interface.getMatrixHierarchy(null, 0);
				if(count > 0) {
					m_matrix_hierarchy = new int[count];

					m_player_interface.getMatrixHierarchy(m_matrix_hierarchy, count);

					Transform[] body_objs = this.gameObject.GetComponentsInChildren<Transform>();
					if(null == body_objs) {
						return;
					}

					Dictionary<string, Transform> dic = new Dictionary<string, Transform>(); 
					for(int i = 0; i < body_objs.Length; ++i)
					{
						// Children with the same name overwrite earlier entries, so the last one
						// in GetComponentsInChildren order wins.
						dic[body_objs[i].name] = body_objs[i].gameObject.transform;
					}

					// Entries stay null for bones whose name is empty or not found among the
					// children; UpdateModelMatrix skips those.
					m_objs = new Transform[count];
					for(int i = 0; i < count; ++i)
					{
						String name = m_player_interface.getBoneName(i);
						if(!String.IsNullOrEmpty(name) && dic.ContainsKey(name))
						{
							m_objs[i] = dic[name];

						}
					}

					if(dic.ContainsKey("movrot_hedron")){
						m_hedron_obj = dic["movrot_hedron"].gameObject;
					}
				}
			}
			UpdateModelMatrix();
		}

		void OnDestroy()
		{
			if(m_hLODEvent != null) {
				m_hLODEvent.UnregisterEvent();
			}
		}

		void Update () {
			UpdateModelMatrix();
			UpdateFresnelColor();

			UpdateLODSetting();

			if(m_hedron_obj != null) {
				m_hedron_obj.SetActiveSafe(m_player_interface.getHedronVisible());
			}

		}

		public void UpdateModelMatrix()
		{
			if(m_matrix_hierarchy == null) {
				return;
			}

			ZalviDor.BattleCore.Transform[] trans = m_battlecore_obj.getPlayerTransform(player_no);
			if(trans == null) {
				return;
			}

			Vector3 origin_pos = base.transform.position;
			Quaternion origin_rot = base.transform.rotation;
			Transform current_obj = null;
			for(int i = 0; i < m_objs.Length; ++i)
			{
				current_obj = m_objs[i];
				if(current_obj == null) {
					continue;
				}

				Vector3 pos;
				// Negating the position's x and the quaternion's y and z mirrors the X axis
				// between the core's space and Unity's. The result is then placed relative to this
				// object's rotation and position.
				pos.x = -trans[i].pos.x;
				pos.y = trans[i].pos.y;
				pos.z = trans[i].pos.z;
				current_obj.position = (origin_rot * pos) + origin_pos;

				Quaternion rot;
				rot.x = trans[i].rot.x;
				rot.y = -trans[i].rot.y;
				rot.z = -trans[i].rot.z;
				rot.w = trans[i].rot.w;
				current_obj.rotation = origin_rot * rot;

				// A negative entry leaves the bone's scale as it is. Otherwise the scale of the
				// bone at that index is divided out. For example, a core scale of 2 on this bone
				// and 0.5 on the indexed bone gives a localScale of 4.
				if(m_matrix_hierarchy[i] >= 0)
				{
					Vector3 scale;
					int index = m_matrix_hierarchy[i];
					scale.x = trans[i].scale.x / trans[index].scale.x;
					scale.y = trans[i].scale.y / trans[index].scale.y;
					scale.z = trans[i].scale.z / trans[index].scale.z;

					current_obj.localScale = scale;
				}
			}
		}

		/// <summary>
		/// Kept so SetFresnelColor is called only when r, g or b changes; alpha is not compared.
		/// Because the cache starts black, a black core color causes no call at first.
		/// </summary>
		private Color m_fresnel_color = new Color(0f,0f,0f);
		private void UpdateFresnelColor()
		{
			if (this.m_player_interface != null)
			{
				ZalviDor.BattleCore.Color color;
				m_player_interface.getFresnelColor(out color);
				if(
					(m_fresnel_color.r != color.r) ||
					(m_fresnel_color.g != color.g) ||
					(m_fresnel_color.b != color.b)
				){

					m_fresnel_color.r = color.r;
					m_fresnel_color.g = color.g;
					m_fresnel_color.b = color.b;

					if(lightCache != null) {
						lightCache.SetFresnelColor(m_fresnel_color);
					}
				}
			}
		}





		/// <summary>
		/// -1 means automatic LOD, because ForceLOD(-1) hands selection back to Unity; 0 forces the
		/// most detailed level. Both values start at -1, so nothing is forced until a request
		/// arrives.
		/// </summary>
		private int m_lodLevelCurrent = -1;
		private int m_lodLevelRequest = -1;
		private LODGroup[] m_arrayLOD;
		private LODGroup[] arrayLODCache
		{
			get
			{
				if (m_arrayLOD == null)
				{
					// Gathered once, so LODGroups added under this object later are not affected.
					m_arrayLOD = this.gameObject.GetComponentsInChildren<LODGroup>();
				}
				return m_arrayLOD;
			}

		}

		void DelegateFuncFixLOD(int request_player_no, IntPtr data, uint data_size)
		{
			m_lodLevelRequest = 0;
		}
		
		void DelegateFuncAutoLOD(int request_player_no, IntPtr data, uint data_size)
		{
			m_lodLevelRequest = -1;
		}

		void UpdateLODSetting()
		{
			if (m_lodLevelCurrent != m_lodLevelRequest)
			{
				foreach (LODGroup obj in this.arrayLODCache)
				{
					obj.ForceLOD(m_lodLevelRequest);
				}
				m_lodLevelCurrent = m_lodLevelRequest;
			}

		}

    	/// <summary>
    	/// Returns a default Transform when there is no player data or bone_no is out of range.
    	/// </summary>
    	public ZalviDor.BattleCore.Transform getTransform(int bone_no)
    	{
			ZalviDor.BattleCore.Transform[] trans = m_battlecore_obj.getPlayerTransform(player_no);
			if(trans == null || bone_no < 0 || trans.Length <= bone_no) {
				return new ZalviDor.BattleCore.Transform();
			}
			return trans[bone_no];
   		}


    	/// <summary>
    	/// A bone number from the name lookup that is out of range also yields a default Transform.
    	/// </summary>
    	public ZalviDor.BattleCore.Transform getTransform(string name)
    	{
			return getTransform(BCInterfaceUnity.GetBoneNo(name));
		}

		private BattleCoreMain m_battlecore_obj;
		private ZalviDor.BattleCore.BattleCorePlayerInterface m_player_interface;

		private int[] m_matrix_hierarchy;
		private Transform[] m_objs;

		private GameObject m_hedron_obj;

		private BCEventDispatcherUnity.RegisterHandle m_hLODEvent;

	}

}
