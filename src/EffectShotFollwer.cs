using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

/// <summary>
/// Empty component. Start and Update do nothing.
/// </summary>
public class EffectShotFollwer : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
    
	// Update is called once per frame
	void Update () {
	
	}
}
