/*
 * Overrides ExecuteAction with an empty body, so events assigned here do nothing.
 */
using UnityEngine;

public class EventActionDummy : EventActionBase
{
    public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
    {}
}
