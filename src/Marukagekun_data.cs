/*
 * Holds a string id array and a Vector3 array as serialized component fields.
 */
using UnityEngine;

public class Marukagekun_data : MonoBehaviour {
	public  string[] Char_Id;
	public  Vector3[] Marukage_pos;
}
