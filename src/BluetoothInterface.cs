/*
 * A static wrapper over the native Bluetooth calls in GameInfoInterface. Initialize stores three
 * Unity-side callbacks and registers static trampolines with the native layer. When native code
 * fires one, the trampoline converts the raw arguments (UTF-8 bytes, an int error code) and
 * forwards them to the stored callback if it is set. Other methods pass calls through, turning
 * native 1/0 results into bools and copying returned byte buffers into strings. Cleanup and
 * OnErrorDialogClicked reset the controller's page and clear the stored callbacks, so later native
 * events are dropped until Initialize runs again.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using AOT;
using ZalviDor.BattleCore;
using UnityEngine;
using Jalrivia.GameSystem.UI; 
using ZalviDor.Common; 

public class BluetoothInterface
{
	public delegate void onInvitationReceivedDelegate_Unity(string name);
	public delegate void onRematchDialogShownDelegate_Unity();
	public delegate void onErrorDialogShownDelegate_Unity(eErrorCode errorCode);
	static onInvitationReceivedDelegate_Unity invitationReceivedFunc_Unity;
	static onRematchDialogShownDelegate_Unity rematchDialogShownFunc_Unity;
	static onErrorDialogShownDelegate_Unity errorDialogShownFunc_Unity;
	/// <summary>
	/// Created only once and kept in static fields, so the delegates handed to native code stay
	/// referenced and are reused on every Initialize.
	/// </summary>
	static GameInfoInterface.onInvitationReceivedDelegate invitationReceivedFunc;
	static GameInfoInterface.onRematchDialogShownDelegate rematchDialogShownFunc;
	static GameInfoInterface.onErrorDialogShownDelegate errorDialogShownFunc;

	public static void Initialize(onInvitationReceivedDelegate_Unity invitation_Delegate,onRematchDialogShownDelegate_Unity rematch_Delegate
		,onErrorDialogShownDelegate_Unity error_Delegate)
	{
		invitationReceivedFunc_Unity = invitation_Delegate;
		rematchDialogShownFunc_Unity = rematch_Delegate;
		errorDialogShownFunc_Unity = error_Delegate;

		GameInfoInterface.Bluetooth_Initialize ();
		if (invitationReceivedFunc == null) {
			invitationReceivedFunc = OnInvitationReceived;
		}
		GameInfoInterface.SetDelegate_OnInvitationReceived (invitationReceivedFunc);

		if (rematchDialogShownFunc == null) {
			rematchDialogShownFunc = OnRematchDialogShown;
		}
		GameInfoInterface.SetDelegate_OnRematchDialogShownDelegate(rematchDialogShownFunc);

		if (errorDialogShownFunc == null) {
			errorDialogShownFunc = OnErrorDialogShown;
		}
		GameInfoInterface.SetDelegate_OnErrorDialogShown (errorDialogShownFunc);
	}

	/// <summary>
	/// Replaces only the error callback, overriding the error handler that was passed to
	/// Initialize.
	/// </summary>
	public static void SetDelegate_OnErrorDialogShown(onErrorDialogShownDelegate_Unity error_Delegate)
	{
		errorDialogShownFunc_Unity = error_Delegate;
	}

	#region 登録したデリゲートで使用
	//招待を受信
	[MonoPInvokeCallback(typeof(GameInfoInterface.onInvitationReceivedDelegate))]
	public static void OnInvitationReceived(IntPtr name, int size)
	{
		
		// name points to size bytes of UTF-8 text that are copied into a managed array before
		// decoding; a size of 5 copies exactly five bytes, so no terminator is read.
		if (invitationReceivedFunc_Unity != null)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy(name, bytes, 0, size);
			invitationReceivedFunc_Unity ( Encoding.UTF8.GetString(bytes));
		}
	}

	//rematchダイアログを表示
	[MonoPInvokeCallback(typeof(GameInfoInterface.onRematchDialogShownDelegate))]
	public static void OnRematchDialogShown()
	{
		if (rematchDialogShownFunc_Unity != null)
		{
			rematchDialogShownFunc_Unity ();
		}
	}

	//エラーダイアログを表示
	[MonoPInvokeCallback(typeof(GameInfoInterface.onErrorDialogShownDelegate))]
	public static void OnErrorDialogShown(int errorCode)
	{
		if (errorDialogShownFunc_Unity != null)
		{
			Debug.Log ("AAA_OnErrorDialogShown");
			// The int is cast without a range check, so values outside eErrorCode still reach the
			// callback as unnamed enum values.
			errorDialogShownFunc_Unity ((eErrorCode)errorCode);
		}
	}

	#endregion

	#region 招待⇒接続
	public static void Search()
	{
		GameInfoInterface.Bluetooth_Search ();
	}

	public static bool CheckAuth()
	{
		return GameInfoInterface.Bluetooth_CheckAuth () == 1;
	}

	public static int GetDeviceInfoNum()
	{
		return GameInfoInterface.Bluetooth_GetDeviceInfoNum ();
	}

	public static string GetDeviceInfo(int index)
	{
		int size;
		// The native call returns a pointer and passes the byte length out through size; the bytes
		// are copied and decoded as UTF-8, as with the invitation name.
		IntPtr name = GameInfoInterface.Bluetooth_GetDeviceInfo (index, out size);
		byte[] bytes = new byte[size];
		Marshal.Copy(name, bytes, 0, size);
		return Encoding.UTF8.GetString(bytes);

	}

	public static void SendInvitationToChild(int index)
	{
		GameInfoInterface.Bluetooth_SendInvitationToChild (index);
	}

	public static void AcceptInvitation()
	{
		GameInfoInterface.Bluetooth_AcceptInvitation ();
	}

	public static void DenayInvitation()
	{
		GameInfoInterface.Bluetooth_DenayInvitation ();
	}
	#endregion

	#region 接続後の通信

	/// <summary>
	/// Bluetoothの更新処理
	/// </summary>
	public static void Update()
	{
		GameInfoInterface.Bluetooth_Update ();
	}

	//ダミーネーム送信
	public static void SetDisplayName(string name,string userId)
	{
		// Joins name and user id with an underscore, so abc12 and x9 become abc12_x9, and passes
		// the result as a char array with its character count.
		string c=name+ "_"+userId;
		char[] chars = c.ToCharArray();
		GameInfoInterface.Bluetooth_SetDisplayName(chars, c.Length);
	}
	//接続しているかどうか
	public static int IsConnected()
	{
		// Returns the raw native state; callers here treat 1 as connected and 0 as disconnected.
		return GameInfoInterface.Bluetooth_IsConnected ();
	}
		
	public static string GetFreeStringPacket(out int result)
	{
		int size,resultRaw;
		IntPtr packetInt = GameInfoInterface.Bluetooth_GetPacket (out resultRaw, out size);
		// Only a result of 1 means a packet is available; any other value returns an empty string
		// without reading the buffer.
		result = resultRaw;

		if (result != 1)
		{
			return string.Empty;
		}

		byte[] bytes = new byte[size];
		Marshal.Copy (packetInt, bytes, 0, size);
		return Encoding.UTF8.GetString (bytes);
	}

	public static void SendFreeStringPacket(string packet)
	{
		// Passed as a char array with its character count, the same form SetDisplayName uses.
		char[] chars = packet.ToCharArray ();
		GameInfoInterface.Bluetooth_SendPacket (chars, packet.Length);
	}
	#endregion

	public static void Cleanup()
	{
		// When a controller exists, resets it to the Bluetooth top page and hides the invitation
		// window. The callbacks are cleared before the native cleanup, so any later native event
		// finds them null and goes nowhere.
		if (BluetoothController.Instance != null) {
			BluetoothController.Instance.reservedPage = BattleContext.BluetoothMode.Top;	
			BluetoothController.Instance.ShowInvitationWindow = false;
		}

		invitationReceivedFunc_Unity = null;
		rematchDialogShownFunc_Unity = null;
		errorDialogShownFunc_Unity = null;
		GameInfoInterface.Bluetooth_Cleanup ();
	}

	//Stage
	public static int GetStageId()
	{
		return GameInfoInterface.Bluetooth_GetStageId ();
	}

	//rematch
	public static void SendRematch()
	{
		GameInfoInterface.Bluetooth_SendRematch ();
	}

	public static bool IsRematch()
	{
		return GameInfoInterface.Bluetooth_IsRematch () == 1;
	}

	public static void OnRematchEndClicked()
	{
		GameInfoInterface.Bluetooth_OnRematchEndClicked ();
	}

	public enum eErrorCode
	{
		/// <summary>
		/// These values must match the integers that native code passes to OnErrorDialogShown,
		/// because that method casts them directly.
		/// </summary>
		None=-1,
		LostPeer=1,
		ConnectFailed=2,
        ErrorByInGame = 99
    };

	public static void OnErrorDialogClicked()
	{
		// Does the same reset as Cleanup but then calls the native error-dialog handler instead of
		// the native cleanup.
		if (BluetoothController.Instance != null) {
			BluetoothController.Instance.reservedPage = BattleContext.BluetoothMode.Top;	
			BluetoothController.Instance.ShowInvitationWindow = false;
		}

		invitationReceivedFunc_Unity = null;
		rematchDialogShownFunc_Unity = null;
		errorDialogShownFunc_Unity = null;

		GameInfoInterface.Bluetooth_OnErrorDialogClicked ();
	}
}
