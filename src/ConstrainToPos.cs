/*
 * Finds a GameObject by TargetName once at Start, logging when none exists, then in LateUpdate
 * copies its world position onto this object every frame.
 */
using UnityEngine;

public class ConstrainToPos : MonoBehaviour
{
    public string TargetName;
    private GameObject target;

    void Start()
    {
        if (target == null)
        {
            target = GameObject.Find(TargetName);

            if (target == null)
            {
                Debug.Log("Unable to locate GameObject:  " + TargetName);
            }
        }
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.transform.position;
        }
    }
}
