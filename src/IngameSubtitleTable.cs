/*
 * Holds per-character subtitle settings as ScriptableObject assets. Each asset has one entry for
 * the appearance scene and one for the win scene, each with a string ID and a start and end frame.
 * The table turns its list into a dictionary keyed by CharacterID for lookup at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngameSubtitleParam : ScriptableObject
{
	[Serializable]
	public struct stSubtitleParam
	{
		[Tooltip("字幕で表示する文字ID")]
		[SerializeField]
		public string SubtitleStringID;

		[Tooltip("字幕表示を開始するフレーム")]
		[SerializeField]
		public int FrameStart;

		[Tooltip("字幕表示を終了するフレーム")]
		[SerializeField]
		public int FrameEnd;
	}

	/// <summary>
	/// IngameSubtitleManager formats IDs as three digits (7 becomes "007"), so keys must use the
	/// same padding to be found.
	/// </summary>
	[Tooltip("再生するキャラのキャラクターID（数字3桁）")]
	[SerializeField]
	public string CharacterID;

	[SerializeField]
	public stSubtitleParam param_app;

	[SerializeField]
	public stSubtitleParam param_win;
}
public class IngameSubtitleTable : ScriptableObject
{
	[Serializable]
	private struct stParamAssign
	{
		private string EventID;

		private IngameSubtitleParam param;
	}

	[SerializeField]
	private List<IngameSubtitleParam> listSubtitleEvent;

	public void Init()
	{
		if (listSubtitleEvent == null)
		{
			listSubtitleEvent = new List<IngameSubtitleParam>();
		}
	}

	public Dictionary<string, IngameSubtitleParam> CreateParamDictionary()
	{
		Dictionary<string, IngameSubtitleParam> dictionary = null;
		// Returns null, not an empty dictionary, when the list was never set; Init avoids this by
		// creating an empty list.
		if (listSubtitleEvent == null)
		{
			return dictionary;
		}
		dictionary = new Dictionary<string, IngameSubtitleParam>();
		foreach (IngameSubtitleParam item in listSubtitleEvent)
		{
			// Dictionary.Add throws if two entries share a CharacterID, so each character may
			// appear only once in the list.
			dictionary.Add(item.CharacterID, item);
		}
		return dictionary;
	}
}
