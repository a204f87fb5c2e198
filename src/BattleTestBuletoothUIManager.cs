/*
 * Drives a page-based Bluetooth battle test menu in which each ePageType value is an index into
 * uiPrefabList, and ShowPage activates only that page and runs its setup. GotoDeviceList registers
 * callbacks with BluetoothInterface, starts a search and shows the connection page. That page's
 * coroutine waits for a found device before switching to the device list. Selecting a device sends
 * an invitation, and a received invitation opens the receive page. Update pumps BluetoothInterface
 * every frame and starts the battle once, on the first frame a connection is reported.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DB;
using Jalrivia.Shared.Managers;
using ZalviDor.ElbeTo;

public class BattleTestBuletoothUIManager : MonoBehaviour
{
	public BattleTestDeviceListScreen deviceListScreen;
	public BattleTestReceiveScreen receiveScreen;

	enum ePageType
	{
		BluetoothModeScreen1,
		BluetoothModeScreen2,
		ConnectionScreen,
		DeviceListScreen,
		DeclineToBluetoothScreen,
		ReceiveScreen,
		BattleWaitScreen,
		OpponentNotFoundScreen,
		ConnectErrorScreen
	}

    public BattleTestScript testScript;
	public GameObject[] uiPrefabList;
	public GameObject menuRoot;
	public GameObject bluetoothCanvasPrefab;

	/// <summary>
	/// The page IE_ConnectionScreen moves to when it finishes; GotoDeviceList sets it to
	/// DeviceListScreen.
	/// </summary>
	ePageType reservePage;
	ePageType currentPage;
	/// <summary>
	/// Only one step of history is kept: after going A to B, Back shows A and sets prevPage to B,
	/// so a second Back returns to B.
	/// </summary>
	ePageType prevPage;

	string opponentName;

    public static int charId_1, chara_rarity_1, chara_rarity_2, var_p1, var_p2;
    public static int charaId_2;
    public static string stageData;
    public static uint[] item_p1, item_p2;
	
	/// <summary>
	/// Set once and never reset here, so ShiftBattle runs at most once for this component.
	/// </summary>
	bool isBattleShifted;

	void Start()
	{
		// The canvas sets Instance in its own Start, and GotoDeviceList later reads that Instance
		// to register the rematch and error handlers.
		if (BattleTestBluetoothTestCanvas.Instance == null)
		{
			Instantiate (bluetoothCanvasPrefab);
		}

		// Clears any stored callbacks and calls the native cleanup before the first page is shown.
		BluetoothInterface.Cleanup ();

		ShowPage (ePageType.BluetoothModeScreen1);
	}

	void Update()
	{
		BluetoothInterface.Update ();

		CheckTransitionBattle ();
	}

	void CheckTransitionBattle()
	{
		// Only a native value of 1 counts as connected; the log line below repeats on every
		// connected frame.
		if (BluetoothInterface.IsConnected () != 1) {
			return;
		}

		Debug.Log ("Connected!");

		if (isBattleShifted) {
			return;
		}

		Debug.Log ("Go to Battle");
		isBattleShifted = true;
		ShiftBattle ();
	}

	void ShowPage(ePageType page)
	{
		Debug.Log (page);

		// Leaving ConnectionScreen stops its coroutines by name, so the 30-second timeout cannot
		// switch pages later. StopCoroutine with a string only stops coroutines that were started
		// with the same string.
		switch (currentPage)
		{
		case ePageType.ConnectionScreen:
			StopCoroutine ("IE_ConnectionScreen");
			StopCoroutine ("IE_CheckDeviceNum");
			StopCoroutine ("IE_CheckSearchTime");
			break;
		case ePageType.DeviceListScreen:
			break;
		}

		prevPage = currentPage;
		// Activates only the object whose index equals the page value and deactivates all the
		// others.
		for (int i = 0; i < uiPrefabList.Length; ++i)
		{
			uiPrefabList [i].SetActive (i == (int)page);
		}
		currentPage = page;

		switch (page)
		{
		case ePageType.ConnectionScreen:
			StartCoroutine("IE_ConnectionScreen");
			break;
		case ePageType.DeviceListScreen:
			deviceListScreen.Setup();
			break;
		case ePageType.ReceiveScreen:
			
			receiveScreen.Setup(opponentName);
			
			break;
		}
	}
	
	void ShowError(BluetoothInterface.eErrorCode error)
	{
		// Errors change the page only while BattleWaitScreen is showing: ConnectFailed cleans up
		// and shows ConnectErrorScreen, and LostPeer shows DeclineToBluetoothScreen.
		if (currentPage == ePageType.BattleWaitScreen && error == BluetoothInterface.eErrorCode.ConnectFailed) {
			//接続失敗かつ切断
			
			BluetoothInterface.Cleanup();
			ShowPage (ePageType.ConnectErrorScreen);
		}
		if (error == BluetoothInterface.eErrorCode.LostPeer && currentPage == ePageType.BattleWaitScreen) {
			ShowPage(ePageType.DeclineToBluetoothScreen);
		}
	}
	
	void ShiftBattle()
	{
		testScript.onClick_BluetoothBattle ();
	}

	IEnumerator IE_ConnectionScreen()
	{
		// The 30-second timeout runs alongside the wait for a device. If a device appears first,
		// ShowPage leaves ConnectionScreen and stops the timeout. If the timeout fires first,
		// ShowPage stops this coroutine and the device wait.
		if (reservePage == ePageType.DeviceListScreen) {
			StartCoroutine ("IE_CheckSearchTime");
			yield return StartCoroutine ("IE_CheckDeviceNum");
		}

		ShowPage (reservePage);
	}

	#region delegate unity call

	public void OnInvitationReceived(string name)
	{
		// A second invitation while the receive page is open is ignored and keeps the first
		// opponent's name.
		if (currentPage == ePageType.ReceiveScreen) {
			return;
		}

		opponentName = name;
		ShowPage (ePageType.ReceiveScreen);
	}

	#endregion

	#region connection
		
	IEnumerator IE_CheckSearchTime()
	{
		// Fires 30 seconds after the search page starts, unless leaving ConnectionScreen stopped
		// it first.
		yield return new WaitForSeconds (30.0f);

		ShowPage (ePageType.OpponentNotFoundScreen);
	}

	IEnumerator IE_CheckDeviceNum()
	{
		// Polls once per frame until the native side reports at least one device.
		while (BluetoothInterface.GetDeviceInfoNum () == 0)
		{
			yield return null;
		}
	}
		
	#endregion



	//----------------------------------------------------------------------

	public void GotoHome()
	{
		// Clearing Bluetooth first drops the stored callbacks, so they no longer forward to
		// objects destroyed with menuRoot.
		BluetoothInterface.Cleanup ();

		Destroy (menuRoot);
	}

	public void GotoBluetoothModeScreen1()
	{
		ShowPage (ePageType.BluetoothModeScreen1);
	}

	public void GotoBluetoothModeScreen2()
	{
		ShowPage (ePageType.BluetoothModeScreen2);
	}

	public void GotoDeviceList()
	{
		// Registers this manager's invitation handler and the canvas's rematch and error handlers.
		// The next line then replaces the error callback with ShowError, so native errors reach
		// ShowError and not ShowErrorDialog.
		BluetoothInterface.Initialize (OnInvitationReceived,
			BattleTestBluetoothTestCanvas.Instance.OnRematchDialogShown,
			BattleTestBluetoothTestCanvas.Instance.ShowErrorDialog);

		BluetoothInterface.SetDelegate_OnErrorDialogShown (ShowError);

		//Bluetooth認証
		if (!BluetoothInterface.CheckAuth ()) {
			return;
		}

		reservePage = ePageType.DeviceListScreen;
		// Reads the keys that InputBluetoothDebugName fills, and an empty value becomes DUMMY; for
		// example, name abc12 with no user id is sent as abc12_DUMMY.
		string soshinshamei = PlayerPrefs.GetString(InputBluetoothDebugName.BLUETOOTH_DEBUG_NAME_KEY);
		if (soshinshamei.Length == 0) {
			soshinshamei = "DUMMY"; 
		}
		string userid = PlayerPrefs.GetString(InputBluetoothDebugName.BLUETOOTH_DEBUG_USER_ID_KEY);
		if (userid.Length == 0) {
			userid = "DUMMY";
		}

		BluetoothInterface.SetDisplayName (soshinshamei, userid);
		BluetoothInterface.Search ();
		ShowPage (ePageType.ConnectionScreen);
	}

	public void OnDeviceSelected(int index)
	{
		// Index is the position in the native device list and matches the GetDeviceInfo(i) call
		// used to build the button.
		BluetoothInterface.SendInvitationToChild (index);
		ShowPage (ePageType.BattleWaitScreen);
	}

	public void OnBackButtonClicked()
	{
        ShowPage(prevPage);
    }

	public void OnDisconnectButtonClicked()
	{
		// Stops the connection coroutine even when the current page is not ConnectionScreen, a
		// case in which ShowPage would not stop it.
		StopCoroutine ("IE_ConnectionScreen");
		BluetoothInterface.Cleanup ();

		GotoBluetoothModeScreen1 ();
	}

	/// <summary>
	/// Never reset here, so only the first accept in this component's lifetime reaches
	/// AcceptInvitation.
	/// </summary>
	bool invitationAccepted;//重複タップ防止用
	public void OnInvitationAcceptClicked()
	{
		if (invitationAccepted) {
			return;
		}
		invitationAccepted = true;
		BluetoothInterface.AcceptInvitation ();
		GotoBattle ();
	}

	public void OnInvitationDenayClicked()
	{
		// Declining returns to the second mode screen rather than to the device list.
		BluetoothInterface.DenayInvitation ();
		GotoBluetoothModeScreen2 ();
	}

	public void GotoBattle()
	{
		ShowPage (ePageType.BattleWaitScreen);
	}
}
