/*
 * Plays each player's character voices and shared battle sound effects through one CriAtomSource
 * held in static state. RegisterEventHandler subscribes one delegate per event name. Each delegate
 * reads a 32-bit value from the event payload and passes it as a cue ID or table index to
 * PlayBattleSound, PlayCharacterSound or PlayCharacterVoice. LoadCharacterSound must run for
 * player slot 0 or 1 before that slot's character cues can play or its playbacks can be tracked,
 * and ReleaseCharacterSound removes the slot's cue sheet again. Every play call repoints the
 * shared source's cueSheet, and character calls also switch its voice group for just that Play, so
 * calls overwrite one another's settings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices ;
using UnityEngine;
using ZalviDor.ElbeTo ;

public class SoundCharacter
{

	//--------------------------------------------------
	// キャラクター用
	//--------------------------------------------------
	private const string strCharacterSoundDirectory = ""; // AcbファイルDir
	/// <summary>
	/// Joined with the character ID padded to three digits to form the cue sheet name, and with the
	/// directory and extension constants to form the ACB file name.
	/// </summary>
	private const string strCharacterSoundPrefix = "se_Chr_"; // CueSheet名
	private const string strCharacterSoundPostfix = ".acb";
	/// <summary>
	/// Voice group numbers: player 0 plays in group 0 and every other player number in group 1, and
	/// the source is reset to -1 after each character play.
	/// </summary>
	private const int voiceGroupDefault = -1;
	private const int voiceGroup1PVoice = 0;
	private const int voiceGroup2PVoice = 1;


	/// <summary>
	/// One cue sheet per player slot, indexed by player number 0 or 1; a null slot means no
	/// character sound is loaded for that player.
	/// </summary>
	private static CriAtomCueSheet[] m_refCueSheet = new CriAtomCueSheet[2] ;
	/// <summary>
	/// Found and cached by CheckAtomReference and reused by every play and stop call, so its
	/// cueSheet and group settings are whatever the last call left.
	/// </summary>
	private static CriAtomSource refSource ;

    //イベント登録用
    private static BCEventDispatcherUnity.RegisterHandle m_registerHandle = null;

	// キャラクターの音声情報テーブル
	private static VoiceTableList m_voiceTableList;

	// deadボイスを再生済みか
	private static bool[] dead_voice_played;

	// 再生中の音声管理
	private static List<CriAtomExPlayback>[] list_playback = new List<CriAtomExPlayback>[2];

	//----------------------------------------------------------
	//! constructor
	//----------------------------------------------------------
	public SoundCharacter()
	{
	}

	/// <summary>
	/// Returns false until RegisterEventHandler has allocated the flags; pn must be 0 or 1.
	/// </summary>
	public static bool IsDeadVoicePlayed(int pn)
	{
		if(dead_voice_played == null)
			return false;
		return dead_voice_played[pn];
	}

	/// <summary>
	/// Does nothing before RegisterEventHandler has allocated the flags; once set, a flag stays
	/// true until the next LoadCharacterSound for either player.
	/// </summary>
	public static void SetDeadVoicePlayed(int pn)
	{
		if(dead_voice_played == null)
			return;
		dead_voice_played[pn] = true;
	}

	public static void RegisterEventHandler()
	{
		// Each entry pairs an event name with a delegate; every delegate reads the first four
		// bytes of the payload with Marshal.ReadInt32 and ignores data_size.
		List<EventDelegateAssignData> event_func_list = new List<EventDelegateAssignData>() ;

        // Treats the payload as a cue ID in the se_Btl_Battle sheet, not in the player's character
        // sheet.
        event_func_list.Add( new EventDelegateAssignData(
                                    "evt_sound_characterse",
                                    delegate( int request_player_no, System.IntPtr data, uint data_size ){
                                        int characterSECueID = Marshal.ReadInt32( data );
                                        PlayBattleSound(request_player_no, characterSECueID);
                                    } ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_charactervoice",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int characterVoiceCueID = Marshal.ReadInt32( data );
										PlayCharacterSound(request_player_no, characterVoiceCueID);
									} ) ) ;

		// Each voice event passes the payload as an index into the character's entries for that
		// flag; a negative value asks for a random entry.
		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_attack1",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data );
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_ATTACK1, index ) ;
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_attack2",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_ATTACK2, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_damage1",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_DAMAGE1, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_damage2",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_DAMAGE2, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_ko",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_KO, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_kiai",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_KIAI, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_cry",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_CRY, index );
									} ) ) ;

		event_func_list.Add( new EventDelegateAssignData(
									"evt_sound_voice_dead",
									delegate( int request_player_no, System.IntPtr data, uint data_size ){
										int index = Marshal.ReadInt32( data ) ;
										PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_DEAD, index );
									} ) ) ;

		// Allocated only once, so calling RegisterEventHandler again keeps the current flags.
		if(dead_voice_played == null)
		{
			dead_voice_played = new bool[2];
			dead_voice_played[0] = false;
			dead_voice_played[1] = false;
		}

		// The returned handle is kept for UnregisterEventHandler; registering again replaces the
		// stored handle.
		m_registerHandle = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(event_func_list);
	}

	public static void UnregisterEventHandler()
	{
		m_registerHandle.UnregisterEvent();
	}

	//--------------------------------------------------
	// キャラクター用
	//--------------------------------------------------
	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void LoadCharacterSound(int characterID, int playerNo)
	{
		// D3 pads to at least three digits: characterID 7 gives se_Chr_007 and an ACB name of the
		// directory constant followed by se_Chr_007.acb, while 1234 stays se_Chr_1234.
		string strCharacterSoundName = strCharacterSoundPrefix + characterID.ToString( "D3" ) ;
		string strAcbFileName = strCharacterSoundDirectory + strCharacterSoundName + strCharacterSoundPostfix;

		CriAtomCueSheet refCueSheet = CriAtom.AddCueSheet( strCharacterSoundName, strAcbFileName, string.Empty, null ) ;
		m_refCueSheet[playerNo] = refCueSheet ;
		// Loading either player resets the dead-voice flags of both; this needs dead_voice_played
		// to have been allocated by RegisterEventHandler.
		dead_voice_played[0] = false;
		dead_voice_played[1] = false;

		// Starts a fresh tracking list for this slot; playbacks tracked in a previous list are
		// dropped without being stopped.
		list_playback[playerNo] = new List<CriAtomExPlayback>();
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void ReleaseCharacterSound(int playerNo)
	{
		// Forgets tracked playbacks without stopping them; call StopCharacterSound first if they
		// must end.
		if(list_playback[playerNo] != null)
		{
			list_playback[playerNo].Clear() ;
		}
		if(m_refCueSheet[playerNo] != null)
		{
			// Removes the sheet by the name it was added under and clears the slot, so later
			// character plays for this player only log a warning.
			CriAtom.RemoveCueSheet( m_refCueSheet[playerNo].name ) ;
			m_refCueSheet[playerNo] = null ;
		}
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void PlayBattleSound(int playerNo, int cueID,bool needstop = false)
	{
		// Looks the source up on first use; until a GameObject named CriAtom with a CriAtomSource
		// exists, the call only logs a warning.
		if ( !CheckAtomReference() )
		{
			Debug.LogWarning("CRI sound source not found") ;
			return ;
		}
		// Always plays from se_Btl_Battle, overwriting whatever sheet the previous call set on the
		// shared source.
		refSource.cueSheet = "se_Btl_Battle" ;
		CriAtomExPlayback playback = refSource.Play( cueID ) ;
		// Only playbacks requested with needstop for player 0 or 1 are tracked for
		// StopCharacterSound, and this needs the slot's list from LoadCharacterSound.
		if(needstop && playerNo < 2 && playerNo >= 0)
			list_playback[playerNo].Add(playback);
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void PlayBattleSound(int playerNo, string cueName,bool needstop = false)
	{
		if ( !CheckAtomReference() )
		{
			Debug.LogWarning("CRI sound source not found") ;
			return ;
		}

		refSource.cueSheet = "se_Btl_Battle" ;
		// Same flow as the cue ID overload, selecting the cue by name.
		CriAtomExPlayback playback = refSource.Play( cueName ) ;
		if(needstop && playerNo < 2 && playerNo >= 0)
			list_playback[playerNo].Add(playback);
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void PlayCharacterSound(int playerNo, int cueID,bool needstop = false)
	{
		if ( !CheckAtomReference() )
		{
			Debug.LogWarning("CRI sound source not found");
			return ;
		}
		int voiceGroupNo = voiceGroup1PVoice;
		if(playerNo != 0)
			voiceGroupNo = voiceGroup2PVoice;

		if ( m_refCueSheet[playerNo] != null)
		{
			refSource.cueSheet = m_refCueSheet[playerNo].name;
			// The group is set only around this Play and reset to the default right after, so
			// later battle sounds from the same source are not counted in a player's group.
			refSource.player.SetGroupNumber(voiceGroupNo);
			CriAtomExPlayback playback = refSource.Play( cueID ) ;
			refSource.player.SetGroupNumber(voiceGroupDefault);
			if(needstop && playerNo < 2 && playerNo >= 0)
				list_playback[playerNo].Add(playback);

		}
		else
		{
			// Nothing plays when the slot has no cue sheet from LoadCharacterSound.
			Debug.LogWarning("Character Sound not loaded Player:" + playerNo );
		}
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void PlayCharacterSound(int playerNo, string cueName,bool needstop = false)
	{
		if ( !CheckAtomReference() )
		{
			Debug.LogWarning("CRI sound source not found") ;
			return;
		}

		int voiceGroupNo = voiceGroup1PVoice;
		if(playerNo != 0)
			voiceGroupNo = voiceGroup2PVoice;

		if ( m_refCueSheet[playerNo] != null)
		{
			refSource.cueSheet = m_refCueSheet[playerNo].name ;
			refSource.player.SetGroupNumber(voiceGroupNo);
			// Same flow as the cue ID overload, selecting the cue by name.
			CriAtomExPlayback playback = refSource.Play( cueName ) ;
			refSource.player.SetGroupNumber(voiceGroupDefault);
			if(needstop && playerNo < 2 && playerNo >= 0)
				list_playback[playerNo].Add(playback);
		}
		else
		{
			Debug.LogWarning("Character Sound not loaded Player:" + playerNo );
		}
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static bool IsCharacterSound(int playerNo,  string cueName ,bool needstop= false)
	{
		// Needs a loaded slot; returns whether the slot's ACB has a cue with this name, and false
		// when the ACB reference is null.
		CriAtomExAcb acb = m_refCueSheet[playerNo].acb;
		if ( acb == null )
		{
			return false ;
		}

		CriAtomEx.CueInfo info;
		bool isCue = acb.GetCueInfo( cueName, out info ) ;
		return isCue ;
	}

	//----------------------------------------------------------
	//! export method
	//----------------------------------------------------------
	public static void PlayCharacterVoice(int playerNo, VoiceTable.enFlagType type, int index = -1)
	{
		// Unlike the other play methods this does not call CheckAtomReference, so it stays silent
		// until an earlier call has found the source.
		if ( refSource == null )
		{
			return ;
		}

		if ( m_voiceTableList == null )
		{
			Debug.LogError("VoiceTableList not available");
			return;
		}
		// The character comes from BattleCoreMain: chara_2p when playerNo is 1, chara_1p for any
		// other value.
		int chara = BattleCoreMain.instance.chara_1p;
		if(playerNo == 1)
			chara = BattleCoreMain.instance.chara_2p;

		// Formats the ID the same way as the cue sheet name, so character 7 looks up the table
		// whose CharacterID is 007.
		VoiceTable table = m_voiceTableList.GetVoiceTable(chara.ToString("D3"));
		if(table == null)
			return;

		List<VoiceTable.VoiceData> list = table.GetVoiceData(type);

		if(list.Count == 0)
			return;

		// With three matching entries, an index of 3 or more plays nothing, 0 to 2 plays that
		// entry, and a negative index becomes Random.Range(0, 3), which yields 0, 1 or 2.
		if(index >= list.Count)
			return;

		if(index < 0) {
			index = Random.Range(0, list.Count);
		}

		string toneName = list[index].ToneName ;

		int voiceGroupNo = voiceGroup1PVoice;
		if(playerNo != 0)
			voiceGroupNo = voiceGroup2PVoice;

		// The tone name is played as a cue of the player's own sheet. The playback is not tracked,
		// so StopCharacterSound does not stop it, and an unloaded slot is skipped without a
		// warning.
		if ( m_refCueSheet[playerNo] != null)
		{
			refSource.cueSheet = m_refCueSheet[playerNo].name;
			refSource.player.SetGroupNumber(voiceGroupNo);
			refSource.Play( toneName ) ;
			refSource.player.SetGroupNumber(voiceGroupDefault);
		}
	}

	/// <summary>
	/// Stops only the playbacks tracked through needstop, then empties the list; out-of-range
	/// player numbers are ignored, and the slot's list must exist from LoadCharacterSound.
	/// </summary>
	public static void StopCharacterSound(int player_no)
	{
		if(player_no >= 2 || player_no < 0)
			return;

		foreach (var playback in list_playback[player_no])
		{
            playback.Stop () ;
		}	
		list_playback[player_no].Clear ();
	}

	/// <summary>
	/// Maps 0 to 7 onto the flag types in declaration order, so 5 gives FLAG_KIAI; any other value,
	/// including FLAG_MAX's 8, falls back to FLAG_ATTACK1.
	/// </summary>
	public static VoiceTable.enFlagType ExchangeFlag(int se_flag)
	{
		VoiceTable.enFlagType type = VoiceTable.enFlagType.FLAG_ATTACK1;
		switch(se_flag)
		{
			case 0:
				type = VoiceTable.enFlagType.FLAG_ATTACK1;
				break;
			case 1:
				type = VoiceTable.enFlagType.FLAG_ATTACK2;
				break;
			case 2:
				type = VoiceTable.enFlagType.FLAG_DAMAGE1;
				break;
			case 3:
				type = VoiceTable.enFlagType.FLAG_DAMAGE2;
				break;
			case 4:
				type = VoiceTable.enFlagType.FLAG_KO;
				break;
			case 5:
				type = VoiceTable.enFlagType.FLAG_KIAI;
				break;
			case 6:
				type = VoiceTable.enFlagType.FLAG_CRY;
				break;
			case 7:
				type = VoiceTable.enFlagType.FLAG_DEAD;
				break;
			default:
				break;
		}
		return type ;
	}

	/// <summary>
	/// PlayCharacterVoice reads tables from this list and logs an error while it is null.
	/// </summary>
	public static void SetVoiceTableList(VoiceTableList list)
	{
		m_voiceTableList = list;
	}

	/// <summary>
	/// Stops everything on the shared source, battle sounds included, not just tracked playbacks;
	/// does nothing if the source has not been found yet.
	/// </summary>
	public static void StopCharacterSoundAll()
	{
		if ( refSource == null )
		{
			return;
		}
		refSource.Stop();
	}

	//--------------------------------------------------
	// 共通
	//--------------------------------------------------
	private static bool CheckAtomReference()
	{
		// The scene search runs only while no source is cached; a failed search returns false and
		// is tried again on the next call.
		if ( refSource == null )
		{
			GameObject obj = GameObject.Find("CriAtom" ) ;
			if ( obj == null )
			{
				return false ;
			}
			refSource = obj.GetComponent<CriAtomSource>() ;
			if ( refSource == null )
			{
				Debug.Log( "SoundSource not found" ) ;
				return false ;
			}
		}
		return true ;
	}
}
