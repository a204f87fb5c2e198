using Jalrivia.GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One deck entry in move selection. Index identifies it to the parent on click, and isChecked shows the
/// check mark.
/// </summary>
public class BluetoothDeckPanel : MonoBehaviour
{
    public GameObject checkObject;
    public Text deckTextUI;
    public int Index;
    public BluetoothWazaSelectView Parent;

    public void Setup(int index, BluetoothWazaSelectView parent, string text, bool isChecked)
    {
        Index = index;
        Parent = parent;
        deckTextUI.text = text;
        checkObject.SetActive(isChecked);
    }

    public void OnClicked()
    {
        Parent.OnDeckPanelClicked(this);
    }
}
