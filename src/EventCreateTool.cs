/*
 * Provides one public method that only logs a win message.
 */
using UnityEngine;

public class EventCreateTool : MonoBehaviour
{

    public void event_win()
    {
        Debug.Log("YOU WIN");
    }

}
