/*
 * Stores one character's voice entries as an asset. Each entry pairs a tone name with one flag per
 * voice type, and GetVoiceData returns the entries whose flag for a type is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class VoiceTable : ScriptableObject
{
	public enum enFlagType
	{
		FLAG_ATTACK1,
		FLAG_ATTACK2,
		FLAG_DAMAGE1,
		FLAG_DAMAGE2,
		FLAG_KO,
		FLAG_KIAI,
		FLAG_CRY,
		FLAG_DEAD,

		FLAG_MAX,
	}

	[System.Serializable]
	public class VoiceData
	{
		[SerializeField]
		public string ToneName;
		[SerializeField]
		public bool[] flag;

		public VoiceData()
		{
			// Sized by FLAG_MAX, giving one flag for each of the eight types.
			flag = new bool[(int)enFlagType.FLAG_MAX];
		}
	}

	[SerializeField]
	public string CharacterID;
	[SerializeField]
	private List<VoiceData> listVoiceData;

	public List<VoiceData> GetVoiceData(enFlagType type)
	{
		// FindAll returns a new list in stored order, empty when no entry has the flag.
		return listVoiceData.FindAll(v => v.flag[(int)type] == true);
	}

	void Awake()
	{
		if ( listVoiceData == null )
		{
			listVoiceData = new List<VoiceData>();
			listVoiceData.Add(new VoiceData());
		}
	}
}
