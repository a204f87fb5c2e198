/*
 * Looks up lighting presets by character, scene kind and stage, and applies them. It can also
 * replay a timed list of per-cut light directions. Init must run first: it builds the lookup
 * dictionary and the cut list. The apply methods pick a preset and make it current, and a cut
 * sequence starts when the preset has cut directions. UpdateLocator is then fed elapsed time and
 * applies each cut once its frame is reached. The stage's own lighting can be captured once and
 * restored later, which also stops any running cut sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightLocatorTable : ScriptableObject
{
	/// <summary>
	/// Copy of one cut from the preset: the frame, at 60 frames per second, and the light direction
	/// at that frame.
	/// </summary>
	private struct SceneCutInfo
	{
		public float frame;

		public Vector3 lightDirection;
	}

	[SerializeField]
	private List<LightLocatorTableParam> LightLocaterParameterList;

	private LightLocatorTableParam m_locatorParamStage;

	private bool m_bIsScenePlaying;

	private float m_totalTime;

	private LightLocatorTableParam m_currentParam;

	private List<SceneCutInfo> m_listSceneCutInfo;

	/// <summary>
	/// A struct enumerator kept in a field, so MoveNext calls advance this stored copy.
	/// </summary>
	private List<SceneCutInfo>.Enumerator m_enmSceneCutInfo;

	private int m_count;

	private Dictionary<string, List<LightLocatorTableParam>> m_dicLightLocatorParam;

	public void Init()
	{
		m_locatorParamStage = null;
		SetupParamDictionary();
		m_bIsScenePlaying = false;
		m_totalTime = 0f;
		m_count = 0;
		m_listSceneCutInfo = new List<SceneCutInfo>();
	}

	public void UpdateLocator(float deltaTime)
	{
		if (!m_bIsScenePlaying)
		{
			return;
		}
		m_totalTime += deltaTime;
		// Converts seconds to 60 fps frames. For example, 0.5 s gives frame 30.
		float frame = m_totalTime / 0.0166666675f;
		// At most one cut is applied per call, even if several cut frames have already passed.
		if (!(frame < m_enmSceneCutInfo.Current.frame))
		{
			// m_count is the index of the cut just reached, because it counts up in step with the
			// enumerator.
			m_currentParam.ApplyCutLightDirection(m_count);
			m_count++;
			if (!m_enmSceneCutInfo.MoveNext())
			{
				m_bIsScenePlaying = false;
			}
		}
	}

	public void ReApply()
	{
		if (m_currentParam == null)
		{
			Debug.LogWarning("Cannot Reapply Light Locator Param");
			return;
		}
		m_currentParam.ApplyLightLocatorParam();
		if (m_currentParam.HasSceneCutDirection())
		{
			SetupCutSequence(m_currentParam);
		}
	}

	public void RestartCutSequence()
	{
		StartCutSequence();
	}

	public bool CaptureStageLightLocatorParam()
	{
		if (m_locatorParamStage == null)
		{
			// Created lazily on the first capture and reused afterwards. Each capture overwrites
			// it.
			m_locatorParamStage = ScriptableObject.CreateInstance<LightLocatorTableParam>();
		}
		m_locatorParamStage.CaptureLightLocatorParam(false, false);
		return true;
	}

	public bool ApplyStageLightLocatorParam()
	{
		if (m_locatorParamStage == null)
		{
			return false;
		}
		m_locatorParamStage.ApplyLightLocatorParam();
		// Restoring stage lighting stops any character cut sequence so that it can't override the
		// restored values.
		m_bIsScenePlaying = false;
		return true;
	}

	public bool ApplyCharacterLightLocatorParam(string characterID, LightLocatorTableParam.enLightScene scene, string stageID)
	{
		LightLocatorTableParam tableParam = GetTableParam(characterID, scene, stageID);
		if (tableParam == null)
		{
			Debug.LogWarning("Character Light Locator param not found: " + characterID);
			return false;
		}
		tableParam.ApplyLightLocatorParam();
		// Must be set before SetupCutSequence, because StartCutSequence reads m_currentParam to
		// decide whether to play.
		m_currentParam = tableParam;
		if (tableParam.HasSceneCutDirection())
		{
			SetupCutSequence(tableParam);
		}
		Debug.Log("Light Locator Restored:" + tableParam);
		return true;
	}

	public bool ApplyCharacterParaboloidMap(string characterID, LightLocatorTableParam.enLightScene scene, string stageID)
	{
		LightLocatorTableParam tableParam = GetTableParam(characterID, scene, stageID);
		if (tableParam == null)
		{
			Debug.LogWarning("Character Light Locator param not found: " + characterID);
			return false;
		}
		tableParam.ApplyParaboloidMap();
		return true;
	}

	private void SetupParamDictionary()
	{
		m_dicLightLocatorParam = new Dictionary<string, List<LightLocatorTableParam>>();
		// Groups presets by m_sceneID. GetTableParam looks this key up with a character ID. Null
		// entries and entries with an empty ID are skipped.
		foreach (LightLocatorTableParam lightLocaterParameter in LightLocaterParameterList)
		{
			if (lightLocaterParameter == null)
			{
				continue;
			}
			if (lightLocaterParameter.m_sceneID == string.Empty)
			{
				Debug.LogWarning("SceneID empty: " + lightLocaterParameter);
				continue;
			}
			if (m_dicLightLocatorParam.TryGetValue(lightLocaterParameter.m_sceneID, out var value))
			{
				value.Add(lightLocaterParameter);
				continue;
			}
			value = new List<LightLocatorTableParam>();
			value.Add(lightLocaterParameter);
			m_dicLightLocatorParam.Add(lightLocaterParameter.m_sceneID, value);
		}
	}

	private void SetupCutSequence(LightLocatorTableParam param)
	{
		// The list is rebuilt in place. StartCutSequence then takes a new enumerator, since a List
		// enumerator can't be used once the list has changed.
		m_listSceneCutInfo.Clear();
		foreach (LightLocatorTableParam.SceneCutDirection cutDirection in param.m_listCutDirection)
		{
			SceneCutInfo sceneCutInfo = default(SceneCutInfo);
			sceneCutInfo.frame = cutDirection.frame;
			sceneCutInfo.lightDirection = cutDirection.direction;
			m_listSceneCutInfo.Add(sceneCutInfo);
		}
		StartCutSequence();
	}

	private void StartCutSequence()
	{
		if (!(m_currentParam == null) && m_currentParam.HasSceneCutDirection())
		{
			m_bIsScenePlaying = true;
			m_totalTime = 0f;
			m_enmSceneCutInfo = m_listSceneCutInfo.GetEnumerator();
			// Moves to the first cut so that Current is valid when UpdateLocator first compares
			// frames.
			m_enmSceneCutInfo.MoveNext();
			m_count = 0;
		}
	}

	/// <summary>
	/// Among presets for the character with the matching scene, an exact stage match wins.
	/// Otherwise the first preset with an empty stage ID is the fallback. The stored stage ID lacks
	/// the "s" prefix: stored "012" matches a requested "s012". Returns null when nothing fits.
	/// </summary>
	private LightLocatorTableParam GetTableParam(string characterID, LightLocatorTableParam.enLightScene scene, string stageID = "")
	{
		LightLocatorTableParam result = null;
		if (!m_dicLightLocatorParam.TryGetValue(characterID, out var value))
		{
			Debug.LogWarning("Character Light Locator param not found(CharacterID): " + characterID);
			return result;
		}
		foreach (LightLocatorTableParam item in value)
		{
			if (item.m_scene != scene)
			{
				continue;
			}
			if ("s" + item.m_stageID == stageID)
			{
				result = item;
				break;
			}
			if (item.m_stageID == string.Empty && result == null)
			{
				result = item;
			}
		}
		return result;
	}
}
