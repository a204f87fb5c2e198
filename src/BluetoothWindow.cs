/*
 * Shared message window of the Bluetooth screens. It sets and returns its text, which the
 * connection page reads and rewrites for its dot animation, and it drives in and out animation
 * flags.
 */
using Jalrivia.GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

public class BluetoothWindow : MonoBehaviour
{
    public Text summaryTextUI;
    public Animator windowAnimator;

    private void Initialize(string text)
    {
        summaryTextUI.text = text;
    }

    public void OnFocused(BluetoothView.BluetoothWindowCreateDesc desc)
    {
        Initialize(desc.text);
    }

    public void SetText(string text)
    {
        summaryTextUI.text = text;
    }

    public string GetText()
    {
        return summaryTextUI.text;
    }

    public void FadeIn()
    {
        windowAnimator.SetBool("Window_In", true);
        windowAnimator.SetBool("Window_Out", false);
    }

    public void FadeOut()
    {
        // Only a window that is currently faded in switches to the out animation.
        if (windowAnimator.GetBool("Window_In") == true)
        {
            windowAnimator.SetBool("Window_In", false);
            windowAnimator.SetBool("Window_Out", true);
        }
    }
}
