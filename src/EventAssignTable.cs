/*
 * Keeps a list of event-name-to-action assignments and registers it with the
 * BCEventDispatcherUnity singleton when the asset is enabled. The returned handle is kept so the
 * list can be unregistered on destroy or before registering again. Preload and DestroyPool pass
 * through to every assigned action, skipping entries whose action is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventAssignTable : ScriptableObject 
{
	protected List<EventAssignData> m_listEventAssignInternal;
	protected BCEventDispatcherUnity.RegisterHandle m_eventRegisterHandle;

	public EventAssignTable()
	{
		if( m_listEventAssignInternal == null )
		{
			m_listEventAssignInternal = new List<EventAssignData>();
		}
	}
	
	~EventAssignTable()
	{
	}
	
	public void OnEnable()
	{
		if( m_listEventAssignInternal == null )
		{
			m_listEventAssignInternal = new List<EventAssignData>();
		}
		
		RegsiterToEventDispatcher();
	}

	public void OnDestroy()
	{
		if( m_eventRegisterHandle != null )
		{
			m_eventRegisterHandle.UnregisterEvent();
		}
	}
	
    protected virtual void RegsiterToEventDispatcher()
    {
        BCEventDispatcherUnity dispatcher = BCEventDispatcherUnity.GetInstance();
        
        if( dispatcher == null )
        {
            return;
        }
		
		// Drops the earlier registration first, so enabling the asset again does not leave the
		// same list registered twice.
		if( m_eventRegisterHandle != null )
		{
			m_eventRegisterHandle.UnregisterEvent();
		}
		
		m_eventRegisterHandle = dispatcher.RegisterEventActionList( m_listEventAssignInternal );
    }

	public void Preload()
	{
		foreach (EventAssignData data in m_listEventAssignInternal) 
		{
			if (data.m_action != null) 
			{
				data.m_action.Preload ();
			}
		}
	}

	public void DestroyPool()
	{
		foreach (EventAssignData data in m_listEventAssignInternal) 
		{
			if (data.m_action != null) 
			{
				data.m_action.DestroyPool ();
			}
		}
	}
}
