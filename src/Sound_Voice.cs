/*
 * Picks a random tone name from inspector-filled string arrays grouped into hit, death and attack
 * voices. get_voice chooses the array by _Type, and set_voice only stores its kiai argument.
 */
using UnityEngine;
using ZalviDor.ElbeTo;

public class Sound_Voice : MonoBehaviour {

	public string[] tone_yarare_s;
	public string[] tone_yarare_m;
	public string[] tone_yarare_cry;
	public string[] tone_yarare_dead;

	public string[] tone_attack_random_s;
	public string[] tone_attack_random_m;
	public string[] tone_attack_kiai;

	public int kiai;

	GameObject A_s;

	public bool dead_voice_played{get;set;}

	void Awake()
	{
		dead_voice_played = false ;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void set_voice(int _Type , int _kiai)
	  {
		kiai = _kiai;
	  }

	public string get_voice(int _Type , int _kiai)
	  {
		string ret_str = string.Empty;
		
		// Both a null and an empty tone_yarare_s give an empty string for every _Type, not only
		// for type 1.
		if ( tone_yarare_s == null)
		{
			return string.Empty;
		}


		if(tone_yarare_s.Length == 0) return ret_str;
		
		// Types 2 to 5 return an empty string when their array is empty, and any type outside 1 to
		// 6 returns empty; type 6 indexes tone_attack_kiai directly by _kiai instead of at random.
		switch(_Type)
		  {
		  case 1:
			  ret_str =  tone_yarare_s[ Random.Range(0,tone_yarare_s.Length)];
			break;
		  case 2:
			  if(tone_yarare_m.Length > 0) ret_str =  tone_yarare_m[ Random.Range(0,tone_yarare_m.Length)];
			break;
		  case 3:
			  if(tone_yarare_dead.Length > 0) ret_str =  tone_yarare_dead[ Random.Range(0,tone_yarare_dead.Length)];
			break;
		  case 4:
			  if(tone_attack_random_s.Length > 0) ret_str =  tone_attack_random_s[ Random.Range(0,tone_attack_random_s.Length)];
			break;
		  case 5:
			  if(tone_attack_random_m.Length > 0) ret_str =  tone_attack_random_m[ Random.Range(0,tone_attack_random_m.Length)];
			break;
		  case 6:
			  // 必殺
			  ret_str =  tone_attack_kiai[_kiai];
			break;
		  }
		return ret_str ;
	  }
}
