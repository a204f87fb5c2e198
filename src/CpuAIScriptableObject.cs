/*
 * Holds CPU AI tuning values that CpuAIInterface copies into the AI info.
 */
using UnityEngine;

public class CpuAIScriptableObject : ScriptableObject
{
    public float distance = 2.5f;
    public int counter_card_delay_min = 20;
    public int counter_card_delay_max = 50;
    public int counter_right_back_percent = 80;
}
