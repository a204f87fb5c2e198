using UnityEngine;

/// <summary>
/// ハードコーディングせずイジルために、inspectorに設定できるようにした
/// Sortorderをいじるため。   
/// </summary>
public class PanelSortOrder : MonoBehaviour
{
    /// <summary>
    /// This component never reads SortIndex itself; it only holds the Inspector value.
    /// </summary>
    public int SortIndex;
}
