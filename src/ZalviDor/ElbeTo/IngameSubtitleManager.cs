/*
 * Shows a subtitle over a window of frames during battle intro and win events. Dispatcher events
 * carry a character ID that selects an entry from the table. The manager then steps Idle →
 * Play_Prepare (wait for FrameStart) → Play_Show (wait for FrameEnd) → Idle. Update measures time
 * from the start event at 60 frames per second. Text is shown and hidden through
 * BattleCoreMain.SetSubtitle. The intro-end event cuts a subtitle short.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace ZalviDor.ElbeTo
{
	public class IngameSubtitleManager : MonoBehaviour
	{
		private enum enState
		{
			Idle,
			Play_Prepare,
			Play_Show
		}

		private enum enSubtitleType
		{
			Appear,
			Win
		}

		[SerializeField]
		private IngameSubtitleTable SubtitleTable;

		private BattleCoreMain m_refBattleCoreMain;

		private BCEventDispatcherUnity.RegisterHandle m_hEventRegister;

		private Dictionary<string, IngameSubtitleParam> m_dicSubtitleParam;

		private IngameSubtitleParam.stSubtitleParam m_paramCurrent;

		private float m_timeCurrent;

		private enState m_state;

		private void Start()
		{
			m_refBattleCoreMain = BattleCoreMain.instance;
			m_dicSubtitleParam = SubtitleTable.CreateParamDictionary();
			// m_refBattleCoreMain must be set before this, since the reset hides the subtitle
			// through it.
			ResetPlayStatus();
			RegisterEvent();
		}

		private void OnDestroy()
		{
			m_hEventRegister.UnregisterEvent();
		}

		private void Update()
		{
			switch (m_state)
			{
			case enState.Idle:
				break;
			case enState.Play_Prepare:
				CheckFrame_Prepare();
				break;
			case enState.Play_Show:
				CheckFrame_Show();
				break;
			}
			// Time is added after the state check, so each check sees the time from earlier
			// frames. The first check after a start sees 0.
			if (m_state != enState.Idle)
			{
				m_timeCurrent += Time.deltaTime;
			}
		}

		private void ResetPlayStatus()
		{
			HideSubtitle();
			m_timeCurrent = 0f;
			m_state = enState.Idle;
		}

		private void StartSubtitle(int characterID, enSubtitleType type)
		{
			// Resetting first means a new event replaces any subtitle still playing. For an
			// unknown character, the manager stays Idle.
			ResetPlayStatus();
			// Pads to three digits (7 → "007") to match the table's CharacterID keys.
			string key = characterID.ToString("D3");
			if (!m_dicSubtitleParam.TryGetValue(key, out var value))
			{
				Debug.Log("Subtitle not available: " + key);
				return;
			}
			switch (type)
			{
			case enSubtitleType.Appear:
				m_paramCurrent = value.param_app;
				break;
			case enSubtitleType.Win:
				m_paramCurrent = value.param_win;
				break;
			}
			m_state = enState.Play_Prepare;
		}

		private void ShowSubtitle(string strSubtitleStringID)
		{
			m_refBattleCoreMain.SetSubtitle(visible: true, strSubtitleStringID);
		}

		private void HideSubtitle()
		{
			m_refBattleCoreMain.SetSubtitle(visible: false, string.Empty);
		}

		private void CheckFrame_Prepare()
		{
			// Example: a FrameStart of 30 shows the text once 0.5 s have built up since the start
			// event.
			float frame = m_timeCurrent / 0.0166666675f;
			if (!(frame < m_paramCurrent.FrameStart))
			{
				ShowSubtitle(m_paramCurrent.SubtitleStringID);
				m_state = enState.Play_Show;
			}
		}

		private void CheckFrame_Show()
		{
			float frame = m_timeCurrent / 0.0166666675f;
			// FrameEnd is measured from the start event, not from when the text appeared, so an
			// end at 90 with a start at 30 shows the text for about one second.
			if (!(frame < m_paramCurrent.FrameEnd))
			{
				HideSubtitle();
				m_state = enState.Idle;
			}
		}

		private void RegisterEvent()
		{
			List<EventDelegateAssignData> list = new List<EventDelegateAssignData>();
			list.Add(new EventDelegateAssignData("evt_intro_self", StartSubtitleDelegateFuncAppearance));
			list.Add(new EventDelegateAssignData("evt_intro_opponent", StartSubtitleDelegateFuncAppearance));
			list.Add(new EventDelegateAssignData("evt_intro_end", StopSubtitleDelegateFunc));
			list.Add(new EventDelegateAssignData("evt_win", StartSubtitleDelegateFuncWin));
			m_hEventRegister = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(list);
		}

		private void StartSubtitleDelegateFuncAppearance(int request_player_no, System.IntPtr data, uint data_size)
		{
			// The payload must hold at least 4 bytes. Its first int is read as the character ID.
			if (!(data == System.IntPtr.Zero) && data_size >= Marshal.SizeOf(typeof(int)))
			{
				int characterID = Marshal.ReadInt32(data);
				StartSubtitle(characterID, enSubtitleType.Appear);
			}
		}

		private void StartSubtitleDelegateFuncWin(int request_player_no, System.IntPtr data, uint data_size)
		{
			if (!(data == System.IntPtr.Zero) && data_size >= Marshal.SizeOf(typeof(int)))
			{
				int characterID = Marshal.ReadInt32(data);
				StartSubtitle(characterID, enSubtitleType.Win);
			}
		}

		private void StopSubtitleDelegateFunc(int request_player_no, System.IntPtr data, uint data_size)
		{
			HideSubtitle();
			ResetPlayStatus();
		}
	}
}
