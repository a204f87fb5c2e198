/*
 * Drives the single bottom button shared by the Bluetooth screens. It sets one label and one click
 * callback, and chooses between showing the clickable button and a non-clickable object in its
 * place. It also sets in and out animation flags on its Animator. Pages configure it through
 * OnFocused with a create description, then switch it each frame with ActiveButton or
 * NonSelectButton.
 */
using Jalrivia.GameSystem.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BluetoothBottomButton : MonoBehaviour
{
    public Button activeButton;
    public GameObject non_Button;

    public Text activeButtonTextUI;
    public Text nonButtonTextUI;

    public Animator buttonAnimator;

    void Initialize(string buttonText, UnityAction callback, bool buttonActive)
    {
        activeButtonTextUI.text = buttonText;
        nonButtonTextUI.text = buttonText;
        // Listeners are cleared first because the one instance is reused across pages; without
        // this, callbacks left by earlier pages would also fire on click.
        activeButton.onClick.RemoveAllListeners();
        activeButton.onClick.AddListener(callback);

        if (buttonActive)
        {
            ActiveButton();
        }
        else
        {
            NonSelectButton();
        }
    }

    public void OnFocused(BluetoothView.BluetoothBottomButtonCreateDesc desc)
    {
        Initialize(desc.buttonText, desc.callback, desc.buttonActive);
    }

    public void ActiveButton()
    {
        non_Button.SetActive(false);
        activeButton.gameObject.SetActive(true);
    }

    public void NonSelectButton()
    {
        non_Button.SetActive(true);
        activeButton.gameObject.SetActive(false);        
    }

    public void FadeIn()
    {
        Debug.Log("BBBBBBBBBBBBB");
        buttonAnimator.SetBool("Button_In", true);
        buttonAnimator.SetBool("Button_Out", false);
    }

    public void FadeOut()
    {
        // Switches to the out animation only while the in flag is set, so a button that was never
        // faded in is left alone.
        if (buttonAnimator.GetBool("Button_In") == true)
        {
            Debug.Log("AAAAAAAAAAAAA");
            buttonAnimator.SetBool("Button_In", false);
            buttonAnimator.SetBool("Button_Out", true);
        }
    }
}
