/*
 * Stores one set of scene light settings as a Unity asset: the scene kind, scene and stage ids,
 * intensity, exposure correction, base direction, paraboloid map, and a list of per-cut directions
 * kept in frame order. The Capture methods copy values from the LightLocator component on the
 * scene object named "Light Locator" into the asset. The Apply methods push the stored values back
 * onto that component. Each successful Apply then calls ApplyCharacterLight so both character
 * models take up the change. Every lookup goes by object name, so that object must exist and carry
 * a LightLocator.
 */
using System.Collections.Generic;
using ZalviDor.ElbeTo;
using UnityEngine;

public class LightLocatorTableParam : ScriptableObject
{
    /// <summary>
    /// Makes sure the cut list exists, so HasSceneCutDirection and CaptureCutLightDirection can use
    /// it on an asset that has no serialized list yet.
    /// </summary>
    void Awake()
    {
        if (m_listCutDirection == null)
        {
            m_listCutDirection = new List<SceneCutDirection>();
        }
    }

	#region PublicVariable
    public enum enLightScene
    {
        Appear, Win,
    }

    [System.Serializable]
    public class SceneCutDirection
    {
        public int frame;
        public Vector3 direction;
    }

    [SerializeField]
    public enLightScene m_scene;

    [SerializeField]
    public string m_sceneID = string.Empty;

    [SerializeField]
    public string m_stageID = string.Empty;

    [SerializeField]
    public float m_lightIntensity;

    [SerializeField]
    public float m_exposureCorrection;

    [SerializeField]
    public Vector3 m_lightDirection;

	[SerializeField]
	public List<SceneCutDirection> m_listCutDirection;

    [SerializeField]
    public Texture2D m_paraboloidMap;

    #endregion
    public bool HasSceneCutDirection()
    {
        return m_listCutDirection.Count > 0;
    }

    /// <summary>
    /// When bDefault is true, the stage id is not touched, so a new asset keeps its empty stage id.
    /// </summary>
    public void SetScene(string id, enLightScene scene, bool bDefault, string stageID)
    {
        m_sceneID = (string)id.Clone();
        m_scene = scene;
        if (bDefault == false)
        {
            m_stageID = stageID;
        }
        Debug.Log("Create param:" + id);
    }

    /// <summary>
    /// Copies direction, intensity and exposure only; unlike CaptureLightLocatorParam, it leaves
    /// the paraboloid map alone.
    /// </summary>
    public void SetParameter(LightLocator locator)
    {
        m_lightDirection = locator.m_lightDirectionBase;
        m_lightIntensity = locator.m_lightIntensity;
        m_exposureCorrection = locator.m_exposureCorrection;
    }

    /// <summary>
    /// Sets the direction both through SetDirection and as the transform's forward vector. The map
    /// is written only when the asset holds one, so a null map keeps the locator's current map.
    /// </summary>
    public void RestoreParameter(LightLocator locator)
    {
        locator.SetDirection(m_lightDirection);
        locator.transform.forward = m_lightDirection;
        locator.m_lightIntensity = m_lightIntensity;
        locator.m_exposureCorrection = m_exposureCorrection;
        if (m_paraboloidMap != null)
        {
            locator.m_paraboloidMap = m_paraboloidMap;
        }
    }

    /// <summary>
    /// bLeaveLightDirection true keeps the stored direction, and bOnlyLightDirection true copies
    /// the direction alone. With both true nothing is copied, but the method still returns true
    /// once the locator is found. It returns false only when the object is missing.
    /// </summary>
    public bool CaptureLightLocatorParam(bool bLeaveLightDirection, bool bOnlyLightDirection)
    {
        GameObject lightLocator = GameObject.Find("Light Locator");
        if (lightLocator == null)
        {
            Debug.LogWarning("Light Locator not found");
            return false;
        }
        LightLocator locator = lightLocator.GetComponent<LightLocator>();
        if (bLeaveLightDirection == false){
            m_lightDirection = locator.m_lightDirectionBase;
        }
        if (bOnlyLightDirection == false){
            m_lightIntensity = locator.m_lightIntensity;
            m_exposureCorrection = locator.m_exposureCorrection;
            m_paraboloidMap = locator.m_paraboloidMap;
        }
        return true;
    }

	public bool ApplyLightLocatorParam()
	{
	    GameObject lightLocator = GameObject.Find("Light Locator");
	    if (lightLocator == null)
	    {
	        Debug.LogWarning("Light Locator not found");
	        return false;
	    }
	    LightLocator locator = lightLocator.GetComponent<LightLocator>();
		RestoreParameter(locator);
		ApplyCharacterLight();
	    return true;
	}

	/// <summary>
	/// A missing locator is not a failure here: the cut falls back to the asset's own
	/// m_lightDirection, and the method always returns true.
	/// </summary>
	public bool CaptureCutLightDirection(int frame)
	{
	    GameObject lightLocator = GameObject.Find("Light Locator");
	    if (lightLocator == null)
	    {
	        Debug.LogWarning("Light Locator not found");
	    }
		SceneCutDirection instance = new SceneCutDirection();
		if (lightLocator != null) {
		    LightLocator locator = lightLocator.GetComponent<LightLocator>();
			instance.direction = locator.m_lightDirectionBase;
		} else {
			instance.direction = m_lightDirection;
		}
        instance.frame = frame;
		m_listCutDirection.Add(instance);
		// Re-sorts after each add so list indices follow frame order. For example, adding frame 30
		// and then frame 10 puts frame 10 at index 0. Cuts with the same frame are both kept.
		m_listCutDirection.Sort((obj1,obj2) => {
            return obj1.frame - obj2.frame;
		});
		return true;
	}

	/// <summary>
	/// index refers to the frame-sorted list and must be within its range. Only the direction
	/// changes; intensity and exposure stay as they are.
	/// </summary>
	public bool ApplyCutLightDirection(int index)
	{
	    GameObject lightLocator = GameObject.Find("Light Locator");
	    if (lightLocator == null)
	    {
	        Debug.LogWarning("Light Locator not found");
	        return false;
	    }
		LightLocator locator = lightLocator.GetComponent<LightLocator>();
		locator.SetDirection(m_listCutDirection[index].direction);
		locator.transform.forward = m_listCutDirection[index].direction;
		Debug.Log("Cut Applied: " + index);
		ApplyCharacterLight();
		return true;
	}

	/// <summary>
	/// Unlike RestoreParameter, this assigns the map even when it is null.
	/// </summary>
	public bool ApplyParaboloidMap()
	{
	    GameObject lightLocator = GameObject.Find("Light Locator");
	    if (lightLocator == null)
	    {
	        Debug.LogWarning("Light Locator not found");
	        return false;
	    }
	    LightLocator locator = lightLocator.GetComponent<LightLocator>();
		locator.m_paraboloidMap = m_paraboloidMap;
		ApplyCharacterLight();
		return true;
	}

	private void ApplyCharacterLight()
	{
		// Visits player slots 0 and 1, and skips a model that has no SetLight component.
		for (int i=0; i< 2; i++) {
			GameObject chara = BCInterfaceUnity.GetInstance().getCharaModel(i);
			SetLight l = chara.GetComponent<SetLight>();
			if (l) {
				l.ApplyLightParameter(i);
			} 
		}
	}
}
