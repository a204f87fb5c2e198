// Stand-in for the phone's Bluetooth radio behind the fighting engine's GameInfoInterface.Bluetooth_* calls: ends in this process that find each other, invite, link and pass messages and rematch answers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZalviDor.BattleCore;

namespace Bluetooth
{
	// One radio: advertises a name, sees the other advertising ends while searching, invites one,
	// answers an invitation, and once linked passes messages to its peer in order.
	public class BluetoothEnd
	{
		public string Name { get; private set; }
		public bool Searching { get; private set; }
		public BluetoothEnd Peer { get; private set; }
		public BluetoothEnd InvitedBy { get; private set; }
		public bool IsConnected { get { return Peer != null; } }
		internal bool invitationRaised, peerLost, rematchRaised, rematchSent, rematchHeard, invites, accepted;
		internal string choice;
		readonly Queue<string> inbox = new Queue<string>();

		public List<BluetoothEnd> Found
		{
			get { return Searching ? BluetoothRadio.Ends.FindAll(e => e != this && e.Name != null) : new List<BluetoothEnd>(); }
		}

		public void Advertise(string name) { Name = name; }
		public void Search() { Searching = true; }

		// The end acts as the game on another device whose player picked this fighter: it searches,
		// accepts an invitation (or, if it invites, invites the device it sees) and, once linked,
		// sends its choice as that device's engine does.
		public void Play(int charaId, int life, int rarity, bool invites = false)
		{
			choice = Engine.ChoicePacket(charaId, life, rarity);
			this.invites = invites;
			Search();
		}

		// Only an advertising end hears an invitation.
		public void Invite(BluetoothEnd other)
		{
			if (other.Name == null) return;
			other.InvitedBy = this;
			other.invitationRaised = other.accepted = false;
		}

		public void Accept()
		{
			if (InvitedBy == null || InvitedBy.Name == null) return;
			Peer = InvitedBy;
			Peer.Peer = this;
			InvitedBy = null;
			if (choice != null) Send(choice);
			if (Peer.choice != null) Peer.Send(Peer.choice);
		}

		public void Deny() { InvitedBy = null; }

		public void Send(string message)
		{
			if (Peer != null) Peer.inbox.Enqueue(message);
		}

		// The rematch answer goes to the peer; a rematch is agreed once each end sent one and heard the other's.
		public void SendRematch()
		{
			rematchSent = true;
			if (Peer != null) Peer.rematchHeard = true;
		}

		public bool IsRematch { get { return rematchSent && rematchHeard; } }

		// The next message from the peer, or null.
		public string Receive() { return inbox.Count > 0 ? inbox.Dequeue() : null; }

		// Radio off: the link drops (the peer learns it lost its peer), nothing is advertised or kept.
		public void Close()
		{
			if (Peer != null)
			{
				Peer.Peer = null;
				Peer.peerLost = true;
			}
			Peer = null;
			Name = null;
			Searching = false;
			InvitedBy = null;
			inbox.Clear();
		}
	}

	// The ends in this process. Local is the device the game runs on: the engine's Bluetooth_* calls
	// reach it, and its Update raises the game's callbacks. A test adds the other devices.
	public static class BluetoothRadio
	{
		public static readonly List<BluetoothEnd> Ends = new List<BluetoothEnd>();
		public static BluetoothEnd Local { get; private set; }

		public static BluetoothEnd AddDevice(string name)
		{
			var end = new BluetoothEnd();
			end.Advertise(name);
			Ends.Add(end);
			return end;
		}

		public static void Reset()
		{
			Ends.Clear();
			Local = new BluetoothEnd();
			Ends.Add(Local);
		}

		[ModuleInitializer]
		internal static void Install()
		{
			Reset();
			GameInfoInterface.Bluetooth_CheckAuthHook = () => 1;
			GameInfoInterface.Bluetooth_SetDisplayNameHook = name => Local.Advertise(name);
			GameInfoInterface.Bluetooth_SearchHook = () => Local.Search();
			GameInfoInterface.Bluetooth_GetDeviceInfoNumHook = () => Local.Found.Count;
			GameInfoInterface.Bluetooth_GetDeviceInfoHook = i => Local.Found[i].Name;
			GameInfoInterface.Bluetooth_SendInvitationToChildHook = i => Local.Invite(Local.Found[i]);
			GameInfoInterface.Bluetooth_AcceptInvitationHook = () => Local.accepted = true;
			GameInfoInterface.Bluetooth_DenayInvitationHook = () => Local.Deny();
			GameInfoInterface.Bluetooth_IsConnectedHook = () => Local.IsConnected ? 1 : 0;
			GameInfoInterface.Bluetooth_SendPacketHook = packet => Local.Send(packet);
			GameInfoInterface.Bluetooth_GetPacketHook = () => Local.Receive();
			GameInfoInterface.Bluetooth_CleanupHook = () => Local.Close();
			GameInfoInterface.Bluetooth_SendRematchHook = () => Local.SendRematch();
			GameInfoInterface.Bluetooth_IsRematchHook = () => Local.IsRematch ? 1 : 0;
			GameInfoInterface.Bluetooth_OnRematchEndClickedHook = () => Local.Close();
			GameInfoInterface.Bluetooth_OnErrorDialogClickedHook = () => Local.Close();
			GameInfoInterface.Bluetooth_UpdateHook = Update;
		}

		// The game's callbacks come on its own Update, as the native side queues them.
		static void Update()
		{
			// A playing peer answers an invitation on the frame after it came, as a device over the air;
			// the phone's own accept links the same way. A peer answers a rematch so too, its choice
			// going with it for the next fight.
			foreach (BluetoothEnd end in Ends)
			{
				if ((end.choice != null || end.accepted) && end.InvitedBy != null) end.Accept();
				// An inviting peer invites the phone once it sees it advertising, unlinked and not invited yet.
				if (end.invites && !end.IsConnected && !Local.IsConnected && Local.InvitedBy == null && end.Found.Contains(Local)) end.Invite(Local);
				if (end.choice != null && end.rematchHeard && !end.rematchSent)
				{
					end.SendRematch();
					end.Send(end.choice);
				}
			}
			// At a link fight's end the game asks its player for a rematch; the answers count for that end only.
			if (!Engine.IsLinkMatchOver)
			{
				Local.rematchRaised = false;
				foreach (BluetoothEnd end in Ends)
					end.rematchSent = end.rematchHeard = false;
			}
			else if (!Local.rematchRaised && GameInfoInterface.OnRematchDialogShown != null)
			{
				Local.rematchRaised = true;
				GameInfoInterface.OnRematchDialogShown();
			}
			if (Local.InvitedBy != null && !Local.invitationRaised && GameInfoInterface.OnInvitationReceived != null)
			{
				Local.invitationRaised = true;
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Local.InvitedBy.Name);
				IntPtr p = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
				Marshal.Copy(bytes, 0, p, bytes.Length);
				GameInfoInterface.OnInvitationReceived(p, bytes.Length);
				Marshal.FreeHGlobal(p);
			}
			if (Local.peerLost && GameInfoInterface.OnErrorDialogShown != null)
			{
				Local.peerLost = false;
				GameInfoInterface.OnErrorDialogShown(1);
			}
		}
	}
}
