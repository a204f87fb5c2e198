// Stand-in for the native fighting engine's link play: a fight set up while the Bluetooth radio is
// linked sends the local fighter's choice to the peer and fights the choice the peer sent; at the
// match's end the game is asked for a rematch, and the sequence ends once both players asked for
// one or the link dropped.
namespace ZalviDor.BattleCore
{
	public static partial class Engine
	{
		static bool s_link_wait, s_link_sent, s_link_play;

		/// <summary>A link fight's match is over and its players answer the rematch question.</summary>
		internal static bool IsLinkMatchOver { get { return s_link_play && s_phase == Phase.End; } }

		/// <summary>A fighter choice as it goes over the link: "chara_id,life,rarity".</summary>
		public static string ChoicePacket(int chara_id, int life, int rarity)
		{
			return chara_id + "," + life + "," + rarity;
		}

		// On SetGameMode: a Bluetooth fight set up while linked exchanges the choices before loading.
		static void LinkSetup(GameMode mode)
		{
			s_link_wait = s_link_play = mode == GameMode.MODE_Bluetooth && GameInfoInterface.Bluetooth_IsConnected() == 1;
			s_link_sent = false;
		}

		// At the match's end: true once both players asked for a rematch or the link dropped.
		static bool LinkEnd()
		{
			return !s_link_play || GameInfoInterface.Bluetooth_IsConnected() == 0 || GameInfoInterface.Bluetooth_IsRematch() == 1;
		}

		/// <summary>
		/// On the first loading frame: sends the local player's choice once and puts the rival's into
		/// the other player; false while the rival's has not come.
		/// </summary>
		static bool LinkExchange()
		{
			if (!s_link_wait)
				return true;
			Player me = s_players[GetMyPlayerNo()], rival = s_players[1 - GetMyPlayerNo()];
			if (!s_link_sent)
				GameInfoInterface.Bluetooth_SendPacketHook?.Invoke(ChoicePacket(me.arg.chara_id, (int)me.arg.life, me.arg.chara_rarity));
			s_link_sent = true;
			string packet = GameInfoInterface.Bluetooth_GetPacketHook?.Invoke();
			if (packet == null)
				return false;
			string[] v = packet.Split(',');
			rival.arg.chara_id = int.Parse(v[0]);
			rival.arg.life = rival.arg.life_max = int.Parse(v[1]);
			rival.arg.chara_rarity = int.Parse(v[2]);
			s_link_wait = false;
			return true;
		}
	}
}
