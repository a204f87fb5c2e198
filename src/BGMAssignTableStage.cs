using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ステージ用BGM割り当てテーブル.
/// </summary>
public class BGMAssignTableStage : ScriptableObject
{
	/// <summary>
	/// BGM割り当て.
	/// </summary>
	[Serializable]
	public struct stMusicAssignStageData
	{
		/// <summary>
		/// Used as a dictionary key by BGMController, so a duplicate StageID makes its setup throw.
		/// </summary>
		public string StageID;
		public string BGMName;
	}

	/// <summary> デフォルトBGM名.</summary>
	[SerializeField]
	public string DefaultBGMName;

	/// <summary>BGM 割り当てテーブル</summary>
	[SerializeField]
	public List<stMusicAssignStageData> listMusicAssignStage;
}
