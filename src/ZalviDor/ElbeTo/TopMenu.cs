using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ZalviDor.ElbeTo
{
public class TopMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Empty: connecting it to a button does nothing.
    /// </summary>
    public void OnBattleStart()
    {
    }    
}
}
