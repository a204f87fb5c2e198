/*
 * Lets the assignment table be filled in the Inspector as name/action pairs and rebuilds the
 * internal list from them on each registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventAssignDataEditor
{
    public string EventName;
    public EventActionBase EventAction;
}

public class EventAssignTableEditor : EventAssignTable
{
    [SerializeField] private List<EventAssignDataEditor> listEventAssign;
	       
    protected override void RegsiterToEventDispatcher()
    {
        // Cleared first so repeated registrations do not append duplicate entries before the base
        // class registers the list.
        m_listEventAssignInternal.Clear();

        foreach( EventAssignDataEditor entry in listEventAssign )
        {
            EventAssignData new_assign = new EventAssignData( entry.EventName, entry.EventAction );
            m_listEventAssignInternal.Add( new_assign );
            Console.WriteLine("Assign Add: " + new_assign.m_strEventID);
        }
        
        base.RegsiterToEventDispatcher();
    }

}
