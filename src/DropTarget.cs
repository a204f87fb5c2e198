/*
 * An empty MonoBehaviour with only a public parameterless constructor and no members.
 */
using UnityEngine;


public class DropTarget : MonoBehaviour 
{
	public DropTarget () {}

}
