/*
 * Finds a character's VoiceTable by exact CharacterID string, returning the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoiceTableList : ScriptableObject
{
	[SerializeField]
	private List<VoiceTable> listVoiceTable;

	public VoiceTable GetVoiceTable(string strCharacterID)
	{
		VoiceTable table = listVoiceTable.Find(t => t.CharacterID == strCharacterID);
		return table;
	}
}
