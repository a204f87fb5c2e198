/*
 * Carries one fighter action from the battle core, and each UpdateAction call adds one frame and
 * Time.deltaTime seconds to its counters.
 */
using UnityEngine;

namespace ZalviDor.Common
{
public class FighterActionNotification
{
    public string ActionName;
    public bool IsStart;
    public int FighterIndex;
    public float TimeOfOccurrence;

    public float ActiveDuration;
    public float NumFramesActive;

    public void UpdateAction()
    {
        NumFramesActive += 1;
        ActiveDuration += Time.deltaTime;
    }
}
}
