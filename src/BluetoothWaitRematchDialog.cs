/*
 * Waiting dialog for Bluetooth play whose per-frame behaviour is chosen by the static waitType. In
 * Battle mode it hides the cancel button and waits for the battle scene to start loading, then
 * switches to the prefighter page and destroys itself. In Rematch mode it closes through the
 * cancel path once the link drops. The status text is redrawn with an animated trail of dots.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.UI;
using ZalviDor.ElbeTo;
using ZalviDor.Common;
using UnityEngine.SceneManagement;

public class BluetoothWaitRematchDialog : Dialog
{
	public enum eWaitType
	{
		Battle,
		Rematch,
	}
	
	public static eWaitType waitType = eWaitType.Battle;
	
	public GameObject cancelButton;
	public Text textUI;
	
	public RectTransform rectTextUI;

	public GameObject loadingIconPrefab;
	public GameObject loadingIconRoot;
	private string text = "Waitting for respons";
	private int count = 0;
	private int currentIndex = 0;
	
	public static BluetoothWaitRematchDialog Instance;

	private void Start()
	{
		// Only one instance is kept: an earlier dialog that is still alive is destroyed before
		// this one registers.
		if(Instance != null)
		{
			Destroy(Instance.gameObject);
			Instance = null;
		}
		Instance = this;
		
		var obj = Instantiate(loadingIconPrefab);
		obj.transform.SetParent(loadingIconRoot.transform, false);
		var animator = obj.GetComponent<Animator>();
		animator.enabled = true;
	}

	public void Update()
	{
		switch(waitType)
		{
		case eWaitType.Battle:
			OnBattleUpdate();
			break;
		case eWaitType.Rematch:
			OnRematchUpdate();
			break;
		}
		UpdateText();
	}

	private void OnBattleUpdate()
	{
		cancelButton.SetActive(false);
		text = "Getting ready";
		if (BattleCoreMain.instance == null)
		{
			return;
		}
		
		Scene battleScene = SceneManager.GetSceneByName("GameModeBattle");
		// The scene must be loaded and the battle interface must report Load_Start; until both
		// hold, the dialog keeps waiting.
		if(battleScene.isLoaded && BCInterfaceUnity.GetInstance().Load_Start)
		{
			BluetoothController.Instance.IsLoadBattleSkip = true;
			BluetoothController.Instance.View.SwitchPage(BattleContext.BluetoothMode.Prefighter);
			Destroy(this.gameObject);
		}
	}
	
	private void OnRematchUpdate()
	{
		text = "Waitting for respons";
		// A return of 0 counts as disconnected, which shows the end dialog and closes this one.
		if(BluetoothInterface.IsConnected() == 0)
		{
			this.OnCancelClicked();
		}
	}
	
	private void UpdateText()
	{
		if(count != 0)
		{
			count--;
			return;
		}
		// The text changes on every 11th call: 10 calls are skipped, then it steps through 0 to 3
		// dots, e.g. "Getting ready", "Getting ready." and on back to no dots.
		count = 10;
		switch(currentIndex)
		{
		case 0:
			textUI.text = text;
			currentIndex++;
			break;
		case 1:
			textUI.text = text + ".";
			currentIndex++;
			break;
		case 2:
			textUI.text = text + "..";
			currentIndex++;
			break;
		case 3:
			textUI.text = text + "...";
			currentIndex = 0;
			break;
		}
	}

	public void OnCancelClicked()
	{
		ViewManager.Instance.ShowDialog ("Dialogs/BluetoothEndDialog", (dialog) =>
		                                 {
			dialog.gameObject.SetActive (true);
		});
		
		Destroy(this.gameObject);
	}
	
	public void Cleanup()
	{
		Destroy(this.gameObject);
	}
}
