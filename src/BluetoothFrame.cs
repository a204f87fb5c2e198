/*
 * Framed panel with a title, a subtitle, an optional per-second countdown that invokes a callback
 * at zero, and animator-driven fade in and out. OnFocused copies the descriptor into the fields. A
 * TimeCount of -1 means no countdown, and in that case the object's active state is left as it
 * was. The countdown coroutine is started and stopped by its string name, and disabling the object
 * stops it.
 */
using Jalrivia.GameSystem.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using System;

public class BluetoothFrame : MonoBehaviour
{
    public Text titleText;
    public Text subTitleTextUI;
    public Text countDownText;
    public GameObject countDownRoot;
    private Action onCountDownFinishedDelegate;
    public Animator frameAnimator;

    private int TimeCount = -1;

    private void Initialize(string text, string subTitleText = "", int timeCount = -1, Action onCountDownFinsihed = null)
    {
        titleText.text = text;
        subTitleTextUI.text = subTitleText;
        TimeCount = timeCount;
        // The countdown digits are shown only when a count was supplied.
        countDownRoot.SetActive(TimeCount != -1);
        this.onCountDownFinishedDelegate = onCountDownFinsihed;
    }

    public void OnFocused(BluetoothView.BluetoothFrameCreateDesc desc)
    {
        Initialize(desc.text, desc.subTitleText, desc.TimeCount, desc.onCountDownFinished);
        // カウントダウンしない場合
        if (TimeCount == -1)
            return;
        gameObject.SetActive(true);
        // Starting by name ties this call and StopCountDown to the method name IE_CountDown.
        StartCoroutine("IE_CountDown");
    }

    protected virtual void OnDisable()
    {
        StopCountDown();
    }

    public void StopCountDown()
    {
        StopCoroutine("IE_CountDown");
    }
    protected IEnumerator IE_CountDown()
    {
        // Counts inclusively down to zero. A TimeCount of 3 shows 3, 2, 1, 0 with a one-second
        // wait after each, so the callback fires after about four seconds.
        for (int time = TimeCount; time >= 0; time--)
        {
            countDownText.text = time.ToString();
            yield return new WaitForSeconds(1.0f);
        }

        // A null callback is allowed and simply skipped.
        if (onCountDownFinishedDelegate != null)
            onCountDownFinishedDelegate();

    }
    public void FadeIn()
    {

        frameAnimator.SetBool("Frame_In", true);
        frameAnimator.SetBool("Frame_Out", false);

    }
    public void FadeOut()
    {
        // The flags are flipped only if the frame was faded in, so a frame that was never shown
        // does not play the out animation.
        if (frameAnimator.GetBool("Frame_In"))
        {
            frameAnimator.SetBool("Frame_In", false);
            frameAnimator.SetBool("Frame_Out", true);
        }
    }
}
