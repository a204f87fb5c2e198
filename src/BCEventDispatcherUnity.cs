/*
 * Maps event ID strings to ordered lists of actions and runs every action listed under an ID when
 * that ID is dispatched. Each Register call tags all its entries with the current UID counter and
 * returns a RegisterHandle holding that UID and the IDs. Only then does it advance the counter.
 * Unregistering removes entries by UID under one ID or under every ID. Delegates are wrapped in a
 * newly created EventActionCallDelegate, so they sit in the same lists as other actions.
 * Registration, removal and the dispatch loop all lock the dictionary, and a handle's finalizer
 * reaches removal too.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviDor.BattleCore;

/// <summary>
/// The delegate type taken by both RegisterEventCallDelegate overloads, which wrap it in an
/// EventActionCallDelegate before listing it.
/// </summary>
public delegate void EventDelegateFunction(int request_player_no, System.IntPtr data, uint data_size);

/// <summary>
/// イベントアクション継承元の情報アセットクラス
/// </summary>
[System.Serializable]
public class EventAssignData {
	/// <summary>
	/// RegisterEventActionList reads this field and m_action from each entry. Every entry of one
	/// list is filed under the same UID.
	/// </summary>
	public string m_strEventID;
	public EventActionBase m_action;

	public EventAssignData(string strEventID, EventActionBase action) {
		this.m_strEventID = strEventID;
		this.m_action = action;
	}
}
/// <summary>
/// イベントデリゲート情報アセットクラス
/// </summary>
public class EventDelegateAssignData {
	public string m_strEventID;
	public EventDelegateFunction m_func;

	public EventDelegateAssignData(string strEventID, EventDelegateFunction func) {
		this.m_strEventID = strEventID;
		this.m_func = func;
	}
}

/// <summary>
/// イベントディスパッチャークラス（unity依存）
/// </summary>
public class BCEventDispatcherUnity {

#pragma warning disable 0649 // wanning CS0649 回避
	/// <summary>
	/// Entries are stored by value in each ID's list. Only m_UID is matched on removal, so all
	/// entries from one Register call go together.
	/// </summary>
	private struct EventAssignInfo {
		public int m_UID;
		public EventActionBase m_eventAction;
	};
#pragma warning restore 0649

	/// <summary>
	/// A handle takes this value once it has unregistered. The counter never reaches it, since it
	/// counts up from 0 and wraps back to 0.
	/// </summary>
	private const int UID_NONE = -1;
	/// <summary>
	/// Advanced once per Register call, never per entry, so a whole list registration shares one
	/// UID.
	/// </summary>
	private int m_UIDCount;	// 登録時に使用するUID

	/// <summary>
	/// Lists are never removed, even once emptied, so an ID stays a key after its first
	/// registration. This object is also the lock for every change and for dispatch.
	/// </summary>
	private Dictionary<string, List<EventAssignInfo>> dicEventAssign;
	private static BCEventDispatcherUnity m_instance;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BCEventDispatcherUnity() {
		this.dicEventAssign = new Dictionary<string, List<EventAssignInfo>>();
	}

	#region イベントタイプ
	/// <summary>
	/// イベントタイプ
	/// </summary>
	public enum enEventType {
		EventNone = 0,
		EventGameSequence,
		EventBattle,
		EventSound,
		EventEffect,
		EventSequenceList,
		EventDebug
	}
	#endregion イベントタイプ

	#region イベント登録
	/// <summary>
	/// イベント登録（単体）
	/// </summary>
	/// <param name="strEventID">イベントID</param>
	/// <param name="action">アクションインスタンス（継承元ScriptableObject）</param>
	/// <returns>登録ハンドルクラス</returns>
	public RegisterHandle RegisterEventAction(string strEventID, EventActionBase action) {
		// ディクショナリへの登録
		RegisterToDictionary(this.m_UIDCount, strEventID, action);

		// 登録ハンドル生成
		RegisterHandle handle = new RegisterHandle(this, m_UIDCount, strEventID);

		// The counter is advanced only after both the entry and the handle have captured it, so
		// they carry the same UID.
		IncrementUID();
		return handle;
	}

	/// <summary>
	/// イベント登録（リスト）
	/// </summary>
	/// <param name="listAssignData">イベント情報リスト</param>
	/// <returns>登録ハンドルクラス</returns>
	public RegisterHandle RegisterEventActionList(List<EventAssignData> listAssignData) {
		// An empty input list still uses up a UID and returns a handle with nothing to remove.
		List<string> registeredList = new List<string>();

		foreach(EventAssignData data in listAssignData) {
			// ディクショナリへの登録
			RegisterToDictionary(this.m_UIDCount, data.m_strEventID, data.m_action);

			// 登録リストに追加
			registeredList.Add(data.m_strEventID);
		}

		// 登録ハンドル生成
		RegisterHandle handle = new RegisterHandle(this, m_UIDCount, registeredList);

		IncrementUID();
		return handle;
	}

	/// <summary>
	/// イベント登録（単体・デリゲート）
	/// 　※redex_clの物と機能を揃えるためのメソッド
	/// </summary>
	/// <param name="strEventID">イベントID</param>
	/// <param name="func">デリゲート</param>
	/// <returns>登録ハンドルクラス</returns>
	public RegisterHandle RegisterEventCallDelegate(string strEventID, EventDelegateFunction func) {
		// デリゲート登録アクション生成
		EventActionCallDelegate action = (EventActionCallDelegate)ScriptableObject.CreateInstance(typeof(EventActionCallDelegate));
		// Each call creates a new action object, so registering the same delegate twice adds two
		// separate entries.
		action.SetDelegate(func);

		// ディクショナリへの登録
		RegisterToDictionary(this.m_UIDCount, strEventID, action);

		// 登録ハンドル生成
		RegisterHandle handle = new RegisterHandle(this, m_UIDCount, strEventID);

		IncrementUID();
		return handle;
	}

	/// <summary>
	/// イベント登録（リスト・デリゲート）
	/// 　※redex_clの物と機能を揃えるためのメソッド
	/// </summary>
	/// <param name="listDelegate">イベント情報リスト</param>
	/// <returns>登録ハンドルクラス</returns>
	public RegisterHandle RegisterEventCallDelegate(List<EventDelegateAssignData> listDelegate) {
		List<string> registeredList = new List<string>();

		foreach(EventDelegateAssignData data in listDelegate) {
			// デリゲート登録アクション生成
			EventActionCallDelegate action = (EventActionCallDelegate)ScriptableObject.CreateInstance(typeof(EventActionCallDelegate));
			action.SetDelegate(data.m_func);

			// ディクショナリへの登録
			RegisterToDictionary(this.m_UIDCount, data.m_strEventID, action);

			// 登録リストに追加
			registeredList.Add(data.m_strEventID);
		}

		// 登録ハンドル生成
		RegisterHandle handle = new RegisterHandle(this, m_UIDCount, registeredList);

		IncrementUID();
		return handle;
	}

	/// <summary>
	/// 登録ハンドルクラス
	/// </summary>
	public class RegisterHandle {
		private BCEventDispatcherUnity m_refEventDispatcher;
		private int m_UID;
		/// <summary>
		/// Set to null after unregistering. The null is the marker that makes later calls do
		/// nothing.
		/// </summary>
		private List<string> m_listEventID;

		public RegisterHandle(BCEventDispatcherUnity refRegisteredDispatcher, int uid, string strEventID) {
			this.m_refEventDispatcher = refRegisteredDispatcher;
			this.m_UID = uid;

			this.m_listEventID = new List<string>();
			this.m_listEventID.Add(strEventID);
		}

		public RegisterHandle(BCEventDispatcherUnity refRegisteredDispatcher, int uid, List<string> listEventID) {
			this.m_refEventDispatcher = refRegisteredDispatcher;
			this.m_UID = uid;
			this.m_listEventID = listEventID;
		}

		/// <summary>
		/// Runs on the collector's finalizer thread when a handle is collected. The entries are
		/// removed then, under the dictionary lock that dispatch also takes.
		/// </summary>
		~RegisterHandle() {
			this.UnregisterEvent();
		}

		/// <summary>
		/// ハンドルにひもづいたイベントの登録解除
		/// 　※usingで囲まれていないハンドルは登録解除されないため
		/// 　　ゲーム本編実装時は使わないはず
		/// </summary>
		public void UnregisterEvent() {
			// Already unregistered, so repeated calls, including the finalizer's, are no-ops.
			if(this.m_listEventID == null) {
				return;
			}

			foreach(string eventID in this.m_listEventID) {
				// Removes every entry with this UID under the ID. If the same ID was listed twice,
				// the first pass removes all of them and the second finds nothing.
				m_refEventDispatcher.UnregisterEvent(this.m_UID, eventID);
			}

			this.m_UID = UID_NONE;
			this.m_listEventID = null;
		}
	};
	#endregion イベント登録

	/// <summary>
	/// イベント発火
	/// </summary>
	/// <param name="id">イベントID</param>
	/// <param name="request_player_no">要求プレイヤーNo</param>
	/// <param name="data">引数に渡す値のアドレス</param>
	/// <param name="data_size">data引数の値サイズ</param>
	/// <param name="type">イベントのタイプ</param>
	/// <param name="attribute">イベント固有の属性</param>
	public void DispatchEvent(string id, int request_player_no, System.IntPtr data, uint data_size,
							enEventType type, uint attribute) {
		List<EventAssignInfo> listAssignInfo;
		// An ID that was never registered returns here. An ID whose entries were all removed still
		// has an empty list, so nothing runs.
		bool isResult = this.dicEventAssign.TryGetValue(id, out listAssignInfo);

		if(isResult == false) {
			return;
		}

		// Actions run in registration order. An action must not register or unregister under this
		// same ID here, because the foreach throws when the list changes. The lock keeps a handle's
		// finalizer, on the collector's thread, from changing the list meanwhile.
		lock(this.dicEventAssign) {
			foreach(EventAssignInfo assignInfo in listAssignInfo) {
				// nullチェック
				if(assignInfo.m_eventAction == null) {
					// Entries registered with a null action stay in the list and are skipped on
					// every dispatch.
					continue;
				}

				// アクション実行
				assignInfo.m_eventAction.ExecuteAction(request_player_no, data, data_size);
			}
		}
	}

	/// <summary>
	/// 指定イベントの登録解除
	/// </summary>
	/// <param name="uid">UID</param>
	/// <param name="eventId">イベントID</param>
	public void UnregisterEvent(int uid, string eventId) {
		UnregisterFromDictionary(uid, eventId);
	}

	/// <summary>
	/// 保存しているUIDに紐づく全イベントの登録解除
	/// </summary>
	/// <param name="uid">UID</param>
	public void UnregisterEventAll(int uid) {
		// Scans every ID's list, so it also catches entries whose IDs no handle records.
		UnregisterFromDictionary(uid);
	}

	/// <summary>
	/// ディクショナリに登録されている内容を表示（デバッグ用）
	/// </summary>
	public void DumpCurrentRegisteredEvent() {
        // Logs only when the engine debug option battle_output_eventlog equals 1. Keys whose lists
        // are empty are printed too.
        if( EngineEvent.GetDebugOption().battle_output_eventlog != 1 ){return;}

		Debug.Log("-- event dump start --");
		foreach(KeyValuePair<string, List<EventAssignInfo>> item in this.dicEventAssign) {
			// キー
			Debug.Log("Key: " + item.Key);
		}
		Debug.Log("-- event dump end --");
	}

#region privateメソッド
	/// <summary>
	/// ディクショナリに登録
	/// </summary>
	/// <param name="uid">UID（登録解除時に必要）</param>
	/// <param name="strEventID">イベントID</param>
	/// <param name="action">登録内容</param>
	private void RegisterToDictionary(int uid, string strEventID, EventActionBase action) {
		// 紐づけ情報
		EventAssignInfo assignInfo = new EventAssignInfo();
		assignInfo.m_eventAction = action;
		assignInfo.m_UID = uid;

		// ディクショナリへの登録
		lock(this.dicEventAssign) {
			List<EventAssignInfo> list;
			bool result = this.dicEventAssign.TryGetValue(strEventID, out list);
			// The first registration under an ID creates its list and later ones append, which
			// fixes the order DispatchEvent runs them in.
			if(result == false) {
				list = new List<EventAssignInfo>();
				this.dicEventAssign.Add(strEventID, list);
			}
			list.Add(assignInfo);
		}
	}

	/// <summary>
	/// 指定UID博物指定IDのイベント登録を解除する
	/// </summary>
	/// <param name="uid">UID</param>
	/// <param name="strEventID">イベントID</param>
	private void UnregisterFromDictionary(int uid, string strEventID) {
		lock(this.dicEventAssign) {
			List<EventAssignInfo> list;
			bool result = this.dicEventAssign.TryGetValue(strEventID, out list);
			if(result == true) {
				// リストを取得できたらUIDが一致するアクションを削除
				System.Predicate<EventAssignInfo> finder = (EventAssignInfo info) => {
					return (info.m_UID == uid);
				};
				// Drops every entry with this UID and leaves the list in the dictionary even when
				// it becomes empty.
				list.RemoveAll(finder);
			} else {
				// An unknown ID is only logged, and nothing throws.
				Debug.Log("Warning: BCEventDispatcher unregister event not found: " + strEventID);
			}
		}
	}

	/// <summary>
	/// 指定UIDに全件ひもづくイベントを登録解除する
	/// </summary>
	/// <param name="uid">UID</param>
	private void UnregisterFromDictionary(int uid) {
		System.Predicate<EventAssignInfo> finder = (EventAssignInfo info) => {
			return (info.m_UID == uid);
		};

		lock(this.dicEventAssign) {
			foreach(KeyValuePair<string, List<EventAssignInfo>> item in this.dicEventAssign) {
				// Only the lists change, not the dictionary itself, so removing while iterating
				// the dictionary does not throw.
				item.Value.RemoveAll(finder);
			}
		}
	}

	/// <summary>
	/// 登録用UIDの更新
	/// </summary>
	private void IncrementUID() {
		// The range is 0 to int.MaxValue - 1. From int.MaxValue - 1 the sum is int.MaxValue, which
		// resets to 0, so the addition never overflows. After a wrap, a new UID can equal one
		// still held by a live handle, and removing either then removes both.
		m_UIDCount = (m_UIDCount + 1);
		if(m_UIDCount >= int.MaxValue) {
			m_UIDCount = 0;
		}
	}
#endregion privateメソッド

#region publicメソッド
	/// <summary>
	/// クラスのインスタンス生成
	/// </summary>
	/// <returns>クラスのインスタンス</returns>
	public static BCEventDispatcherUnity GetInstance() {
		// Created on the first call and kept in a static field. The constructor is public, so
		// other instances with their own dictionaries can still exist.
		if(m_instance == null) {
			m_instance = new BCEventDispatcherUnity();
		}
		return m_instance;
	}
#endregion publicメソッド

}
