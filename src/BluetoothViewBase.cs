/*
 * Base page for the Bluetooth screens. A subclass calls the Create methods, usually from
 * Initialize, to fill descriptors for the shared title frame, bottom button and window on
 * Controller.View. OnFocused passes each filled descriptor to its widget. FadeIn and FadeOut
 * animate the page and only the widgets whose descriptor is set. Initialize must run before these,
 * because they all go through Controller.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalrivia.Shared.Base;

using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using Jalrivia.GameSystem.UI;

public class BluetoothViewBase : MonoBehaviour
{
	public BluetoothController Controller;
	/// <summary>
	/// These descriptors stay null when a page never calls the matching Create method, and null
	/// means the page does not use that widget.
	/// </summary>
	public BluetoothView.BluetoothFrameCreateDesc frameCreateDesc = null;
	public BluetoothView.BluetoothBottomButtonCreateDesc bottomButtonCreateDesc = null;
	public BluetoothView.BluetoothWindowCreateDesc windowCreateDesc = null;
	public Animator pageAnimator;

	public virtual void Initialize(BluetoothController controller)
	{
		Controller = controller;
	}
	
	/// <summary>
	/// TimeCount defaults to -1. The finish callback is a lambda over the virtual
	/// OnCountDownFinished, so a subclass override runs when the frame's countdown ends.
	/// </summary>
	protected void CreateBluetoothFrame(string text, string subTitleText = "", int TimeCount = -1)
	{
		frameCreateDesc = new BluetoothView.BluetoothFrameCreateDesc();
		frameCreateDesc.text = text;
		frameCreateDesc.subTitleText = subTitleText;
		frameCreateDesc.TimeCount = TimeCount;
		frameCreateDesc.onCountDownFinished = () => {
			this.OnCountDownFinished();
		};
	}
	
	protected virtual void OnCountDownFinished()
	{
	}
	
	protected void CreateBluetoothWindow(string text)
	{
		windowCreateDesc = new BluetoothView.BluetoothWindowCreateDesc();
		windowCreateDesc.text = text;
	}
	
	protected void CreateBluetoothBottomButton(string buttonText, UnityAction callback, bool buttonActive)
	{
		bottomButtonCreateDesc = new BluetoothView.BluetoothBottomButtonCreateDesc();
		bottomButtonCreateDesc.buttonText = buttonText;
		bottomButtonCreateDesc.callback = callback;
		bottomButtonCreateDesc.buttonActive = buttonActive;
	}

	public virtual void OnFocused(int index)
	{
		if (bottomButtonCreateDesc != null)
		{
			// 下部ボタンを作成.
			Controller.View.bottomButton.OnFocused (bottomButtonCreateDesc);
		}
		
		if (frameCreateDesc != null)
		{
			Controller.View.bluetoothFrame.OnFocused (frameCreateDesc);
		}
		
		if (windowCreateDesc != null)
		{
			Controller.View.bluetoothWindow.OnFocused (windowCreateDesc);
		}
	}
	
	public void GotoHome()
	{
		BluetoothInterface.Cleanup();
		ViewManager.Instance.ShowPanel("pMainMenu");
	}
	
	public void GotoTop()
	{
		BluetoothInterface.Cleanup();
		Controller.View.SwitchPage(BattleContext.BluetoothMode.Top, 0);
	}

	public virtual void FadeIn()
	{
		if(pageAnimator != null)
		{
			pageAnimator.SetBool("Page_In", true);
			pageAnimator.SetBool("Page_Out", false);
		}
		
		if (bottomButtonCreateDesc != null)
		{
			Controller.View.bottomButton.FadeIn();
		}
		if (frameCreateDesc != null)
		{
			Controller.View.bluetoothFrame.gameObject.SetActive (true);
			Controller.View.bluetoothFrame.FadeIn ();
		} else {
			// The frame is hidden explicitly so the shared frame does not stay visible on a page
			// that defines none.
			Controller.View.bluetoothFrame.gameObject.SetActive (false);
		}
		
		if (windowCreateDesc != null)
		{
			Controller.View.bluetoothWindow.FadeIn();
		}
	}

	public virtual void FadeOut()
	{
		// The animator is only flipped while the page is in, so a page that never faded in keeps
		// its animator state.
		if(pageAnimator != null && pageAnimator.GetBool("Page_In") == true)
		{
			pageAnimator.SetBool("Page_In", false);
			pageAnimator.SetBool("Page_Out", true);
		}
		
		if (bottomButtonCreateDesc != null)
		{
			Controller.View.bottomButton.FadeOut();
		}
		if (frameCreateDesc != null)
		{
			Controller.View.bluetoothFrame.FadeOut();
		}
		
		if (windowCreateDesc != null)
		{
			Controller.View.bluetoothWindow.FadeOut();
		}
	}
}
