/*
 * Connects the battle event dispatcher's camera fade events to a scene fader and exposes camera
 * zoom calls. On Awake it registers delegates for gamesys_camera_fadeout and
 * gamesys_camera_fadein. Each one logs, looks up the object named Fade_black and calls fade_out or
 * fade_in on its fade_inout component, and OnDestroy unregisters them. The strike-chance methods
 * similarly find Main Camera and call its BCCamera component.
 */
#pragma warning disable 0219,0168
using UnityEngine;

using ZalviDor.ElbeTo;

//イベント登録用
using System.Collections.Generic;

public class camera_to_fade : MonoBehaviour
{
	/// <summary>
	/// Set by RegisterEventDelegate; OnDestroy checks it for null before unregistering.
	/// </summary>
	BCEventDispatcherUnity.RegisterHandle m_hEventRegister ;

	void Awake()
	{
		OnAwake() ;
	}

	void OnAwake()
	{
		RegisterEventDelegate() ;
	}

	void OnDestroy()
	{
        //登録していればイベント登録解除
        if( null != m_hEventRegister )
        {
            m_hEventRegister.UnregisterEvent() ;
        }
	}

	void Update()
	{
	}

	private void RegisterEventDelegate()
	{
		List<EventDelegateAssignData> event_func_list = new List<EventDelegateAssignData>() ;

		EventDelegateAssignData func_camera_fadeout = new EventDelegateAssignData("gamesys_camera_fadeout"
                                                            , delegate( int request_player_no, System.IntPtr data, uint data_size )
                                                              {
                                                                  Debug.Log( "gamesys_camera_fadeout called");
                                                                  camera_to_fade_out();
                                                              } ) ;
		EventDelegateAssignData func_camera_fadein = new EventDelegateAssignData("gamesys_camera_fadein"
                                                            , delegate( int request_player_no, System.IntPtr data, uint data_size )
                                                              {
                                                                  Debug.Log( "gamesys_camera_fadein called");
                                                                  camera_to_fade_in();
                                                              } ) ;

		event_func_list.Add( func_camera_fadeout ) ;
		event_func_list.Add( func_camera_fadein ) ;

		m_hEventRegister = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( event_func_list ) ;
	}
	
	/// <summary>
	/// The fader is looked up by name on every call, and nothing happens when no object named
	/// Fade_black is found.
	/// </summary>
	public void camera_to_fade_out()
	{
		GameObject objFader = GameObject.Find("Fade_black");
		if(objFader)
		{
			objFader.GetComponent<fade_inout>().fade_out();
		}
	}
	
	public void camera_to_fade_in()
	{
		GameObject objFader = GameObject.Find("Fade_black");
		if(objFader)
		{
			objFader.GetComponent<fade_inout>().fade_in();
		}
	}


	public void camera_strikechance()
	{
		Debug.Log("koko");
		GameObject objFader = GameObject.Find("Main Camera");
		if(objFader)
		{
			objFader.GetComponent<BCCamera>().stirike_zoom_start();
		}
	}

	
	public void camera_strikechance_end()
	{
		GameObject objFader = GameObject.Find("Main Camera");
		if(objFader)
		{
			objFader.GetComponent<BCCamera>().stirike_zoom_end();
		}
	}
}
