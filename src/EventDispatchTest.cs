using UnityEngine;


/// <summary>
/// Holds an event name set in the Inspector. This class dispatches nothing itself.
/// </summary>
public class EventDispatchTest : MonoBehaviour
{

    [SerializeField]
    private string EventName;

	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}//eoc
