/*
 * Plays background music through a CRI Atom sound source, picking a cue sheet by scene name or by
 * stage id from two serialized assignment tables. Start registers the first instance as a static
 * singleton, builds lookup dictionaries from both tables and caches the CriAtomSource on the same
 * GameObject. Each play call removes the cue sheet added by the previous call, adds the new one
 * from its .acb and .awb files and plays it, so only one cue sheet added here is held at a time. A
 * scene lookup that misses skips playback, while a stage lookup falls back to the stage table's
 * default name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviDor.Common
{
	/// <summary>
	/// BGM再生コンポーネント
	/// </summary>
	public class BGMController : MonoBehaviour {

		/// <summary>
		/// Acb拡張子
		/// </summary>
		const string strPostfixAcb = ".acb";

		/// <summary>
		/// Awb拡張子
		/// </summary>
		const string strPostfixAwb = ".awb";

		/// <summary>
		/// 音楽割り当て情報
		/// </summary>
		[SerializeField]
		private BGMAssignTable MusicAssignTable;

		/// <summary>
		/// 音楽割り当て情報
		/// </summary>
		[SerializeField]
		private BGMAssignTableStage MusicAssignTableStage;

		/// <summary>
		/// 音楽IDテーブル
		/// </summary>
		private Dictionary<string, string> m_dicMusicID;

		/// <summary>
		/// 音楽IDテーブル ステージ
		/// </summary>
		private Dictionary<string, string> m_dicMusicIDStage;

		/// <summary>
		/// サウンドソース
		/// </summary>
		private CriAtomSource m_refSoundSource;

		/// <summary>
		/// キューシート参照
		/// </summary>
		private CriAtomCueSheet m_cueSheet;

		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		static private BGMController instance;

		/// <summary>
		/// Start関数
		/// </summary>
		void Start()
		{
			// Only the first instance to run Start becomes the singleton. A later one logs an
			// error and returns before setup, so it keeps no dictionaries and no sound source.
			if (instance == null) {
				Debug.Log ("BGMController created");
				instance = this;
			} else {
				Debug.LogError ("BGMController duplicated");
				return;
			}

			// The dictionaries must be built before any PlayBGM or PlayStageBGM call, because both
			// lookups read them directly.
			SetupDictionary ();

			m_refSoundSource = GetComponent<CriAtomSource>();
		}

		void OnDestroy()
		{
			// Only the registered instance clears the static field, so destroying a rejected
			// duplicate leaves the singleton in place.
			if (instance == this) {
				Debug.Log ("BGMController destroy");
				instance = null;
			}
		}

		/// <summary>
		/// BGM再生
		/// </summary>
		/// <param name="strScene"></param>
		public void PlayBGM( string strScene )
		{
			// The scene name is mapped to a cue sheet name, which also gives the file names. For
			// example, "title" loads "title.acb" and "title.awb".
			string strCueName = GetMusicID( strScene );

			if( strCueName == string.Empty ) {
				Debug.LogWarning( "MusicID not found Scene: " + strScene );
				return;
			}

			// 同じ曲で現在再生中であるならば再生し直さない
			if( m_refSoundSource.cueSheet == strCueName ) {
				// If the same cue sheet is already loaded and still playing, the call does
				// nothing. If it is loaded but stopped, the code goes on to reload it and play it
				// from the start.
				if( m_refSoundSource.status != CriAtomSource.Status.Stop ) {
					return;
				}
			} else {
				// When the cue sheet changes, music in AudioService is stopped first. The 0.5f is
				// passed through as given.
				AudioService.Instance.StopMusic (0.5f);
			}

			// The previous cue sheet is removed before the new one is added, even when both have
			// the same name, so the same sheet is never added twice.
			if( m_cueSheet != null ) {
				CriAtom.RemoveCueSheet( m_cueSheet.name );
			}

			m_cueSheet = CriAtom.AddCueSheet( strCueName, strCueName + strPostfixAcb, strCueName + strPostfixAwb );

			m_refSoundSource.cueSheet = strCueName;
			m_refSoundSource.Play();
		}

		/// <summary>
		/// BGM再生(ステージ)
		/// </summary>
		/// <param name="stageID">BGMを割り当てるステージID.</param>
		public void PlayStageBGM( string stageID )
		{
			// Unlike PlayBGM, this always stops the current music and reloads the cue sheet, even
			// when the stage's track is already playing.
			AudioService.Instance.StopMusic (0.5f);

			Debug.Log ("Play StageBGM: " + stageID);
			string strCueName = GetMusicIDStage( stageID );

			// GetMusicIDStage falls back to DefaultBGMName, so playback is skipped here only when
			// the default, or the mapped name, is empty.
			if( strCueName == string.Empty ) {
				Debug.LogWarning( "MusicID not found StageID: " + stageID );
				return;
			}

			if( m_cueSheet != null ) {
				CriAtom.RemoveCueSheet( m_cueSheet.name );
			}

			m_cueSheet = CriAtom.AddCueSheet( strCueName, strCueName + strPostfixAcb, strCueName + strPostfixAwb );

			m_refSoundSource.cueSheet = strCueName;
			m_refSoundSource.Play();
		}

		/// <summary>
		/// BGM停止
		/// </summary>
		public void StopBGM()
		{
			Debug.Log( "Stop BGM" );
			m_refSoundSource.Stop();
		}

		/// <summary>
		/// BGM再生状態を取得
		/// </summary>
		/// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
		public bool IsPlaying() {
			// m_refSoundSource is null until Start has run, and in that case this reports not
			// playing.
			if (m_refSoundSource == null) {
				return false;
			}

			return (m_refSoundSource.status != CriAtomSource.Status.Stop);
		}

		/// <summary>
		/// 曲IDの取得
		/// </summary>
		/// <returns>The music I.</returns>
		/// <param name="strScene">Scene name.</param>
		private string GetMusicID( string strScene )
		{
			string musicID = string.Empty;
			bool bRet = m_dicMusicID.TryGetValue( strScene, out musicID );

			// A miss gives an empty string, which PlayBGM takes to mean that no music is assigned.
			if(bRet==false) {
				return string.Empty;
			}

			return musicID;
		}

		/// <summary>
		/// 曲IDの取得(ステージ)
		/// </summary>
		/// <returns>The music I.</returns>
		/// <param name="strStageID">Stage ID.</param>
		private string GetMusicIDStage( string strStageID )
		{
			string musicID = string.Empty;
			bool bRet = m_dicMusicIDStage.TryGetValue( strStageID, out musicID );

			// An unknown stage id gets the stage table's default BGM name instead of an empty
			// string.
			if(bRet==false) {
				musicID = MusicAssignTableStage.DefaultBGMName;
			}

			return musicID;
		}

		/// <summary>
		/// 連想配列のセットアップ
		/// </summary>
		private void SetupDictionary()
		{
			// The stage dictionary is built only after this check, so both dictionaries depend on
			// MusicAssignTable being set.
			if (MusicAssignTable == null) {
				return;
			}

			m_dicMusicID = new Dictionary<string, string>();

			foreach( BGMAssignTable.stMusicAssignData data in MusicAssignTable.listMusicAssign )
			{
				// Dictionary.Add throws on a repeated key, so each Scene, and below each StageID,
				// may appear only once in its table.
				m_dicMusicID.Add( data.Scene, data.BGMName );
			}

			m_dicMusicIDStage = new Dictionary<string, string>();

			foreach( BGMAssignTableStage.stMusicAssignStageData data in MusicAssignTableStage.listMusicAssignStage )
			{
				m_dicMusicIDStage.Add( data.StageID, data.BGMName );
			}
		}

		/// <summary>
		/// インスタンスの取得
		/// </summary>
		/// <returns>The instance.</returns>
		static public BGMController GetInstance()
		{
			// Returns null before the first instance has started and after that instance is
			// destroyed.
			return instance;
		}
	}
}
