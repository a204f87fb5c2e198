/*
 * Holds per-move settings as inspector-filled arrays, such as header names, camera positions and
 * rotations, and rare flags, with no logic; nothing here checks their lengths against waza_size.
 */
using UnityEngine;

public class waza_list : MonoBehaviour
{
	public int waza_size;
	
	public string[] header_name;		//コンボ名
	public int[] header_frame;			//コンボ名再生タイミング
	
	public Vector3[] camera_pos;
	public Vector3[] camera_rot;
	
	public Vector3[] waza_light;
	
	public string[] zokusei;
	
	public int[] rare;
	
	public string[] kouka;
	
	public bool[] auto_cap;
	public string[] cap_header_name;
	
	public bool[] rare_1;
	public bool[] rare_2;
	public bool[] rare_3;
	
	public bool[] rare_4;
	public int[] rare_4_frame;
	public string[] rare_4_header;
	public Vector3[] rare_4_pos;
	public Vector3[] rare_4_camera_pos;
}
