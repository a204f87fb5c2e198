/*
 * Adapts a delegate to the event-action interface: ExecuteAction forwards player number, data
 * pointer and size unchanged to the delegate given to SetDelegate or the constructor.
 */
using UnityEngine;

public class EventActionCallDelegate : EventActionBase
{
    protected EventDelegateFunction m_func;

    public EventActionCallDelegate()
    {

    }

    public EventActionCallDelegate(EventDelegateFunction func) { SetDelegate(func); }

    public void SetDelegate(EventDelegateFunction func) { m_func = func; }

    public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
    {
        m_func(request_player_no, data, data_size);
    }
}
