// Stand-in for the native fighting engine's wrapper: its math types, enums and constants.
using System;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector
	{
		public float x, y, z, w;

		public Vector(float x, float y, float z, float w = 0f) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		internal static Quaternion AngleY(float degrees)
		{
			double half = degrees * Math.PI / 360.0;
			return new Quaternion(0f, (float)Math.Sin(half), 0f, (float)Math.Cos(half));
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Transform
	{
		public Vector pos;
		public Vector rot;
		public Vector scale;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	/// <summary>Packed 0xRRGGBBAA colour of the engine's debug drawing.</summary>
	public enum DebugColor : uint
	{
	}

	public static class DebugFuncs
	{
		public static int GetRedFromDebugColor(DebugColor c) { return (int)(((uint)c >> 24) & 0xff); }
		public static int GetGreenFromDebugColor(DebugColor c) { return (int)(((uint)c >> 16) & 0xff); }
		public static int GetBlueFromDebugColor(DebugColor c) { return (int)(((uint)c >> 8) & 0xff); }
		public static int GetAlphaFromDebugColor(DebugColor c) { return (int)((uint)c & 0xff); }
	}

	public enum GameMode
	{
		GAMEMODE_DUMMY = 0,
		GAMEMODE_INITIALIZE,
		GAMEMODE_BATTLE,
		GAMEMODE_COM_BATTLE,
		GAMEMODE_REPLAY_BATTLE,
		GAMEMODE_REPLAY_WAZA,
		PRACTICE,
		AUTOTEST,
		Proto3,
		// Names the game's menus use for the modes above.
		BattleMode = GAMEMODE_COM_BATTLE,
		MODE_Bluetooth = GAMEMODE_COM_BATTLE,
		GameModeBluetoothDebug = GAMEMODE_COM_BATTLE,
		GameModeSingle = GAMEMODE_BATTLE,
		GameModeExpertMode = GAMEMODE_BATTLE,
	}

	[Flags]
	public enum DebugFlag
	{
		PRESEN_MODE = 1,
	}

	/// <summary>Kinds of files the engine asks the game to load (GetLoadResourceRequest).</summary>
	public static class ResourceType
	{
		public const int RESOURCE_TYPE_STAGE = 1;
		public const int RESOURCE_TYPE_VOICE = 2;
		public const int RESOURCE_TYPE_CHARAMOTHEAD = 3;
		public const int RESOURCE_TYPE_SWINGBONEIGNORE = 4;
		public const int RESOURCE_TYPE_HUMAN_HIT_DATA = 5;
		public const int RESOURCE_TYPE_PLAYERATTACK = 6;
		public const int RESOURCE_TYPE_PLAYERATTACKHIT = 7;
		public const int RESOURCE_TYPE_PLAYERYARARE = 8;
		public const int RESOURCE_TYPE_CPU_AI_ACTION = 9;
		public const int RESOURCE_TYPE_CPU_AI_COMMAND = 10;
		public const int RESOURCE_TYPE_CPU_AI_ACTION_CONDITION = 11;
		public const int RESOURCE_TYPE_CPU_AI_CONDITION = 12;
		public const int RESOURCE_TYPE_CPU_AI_MANAGEMENT = 13;
		public const int RESOURCE_TYPE_CPU_AI_AI = 14;
		public const int RESOURCE_TYPE_BINARY_CAMERA_PARAM = 15;
		public const int RESOURCE_TYPE_BINARY_EVENT_LIST = 16;
		public const int RESOURCE_TYPE_BUFF_TABLE = 17;
		public const int RESOURCE_TYPE_CID_DATA = 18;
		public const int DR_RESOURCE_TYPE_OMO = 0x100;
		public const int DR_RESOURCE_TYPE_VBN = 0x101;
		public const int DR_RESOURCE_TYPE_NHB = 0x102;
		public const int DR_RESOURCE_TYPE_SB = 0x103;
		public const int DR_RESOURCE_TYPE_RESOURCE_LIST = 0x104;
		public const int DR_RESOURCE_TYPE_RESOURCE_PACK = 0x105;
	}

	/// <summary>Summary of a finished fight.</summary>
	public struct GamePlayLog
	{
		/// <summary>Longest chain of the local player.</summary>
		public uint max_combo;
	}
}

namespace ZalviDor.BattleCore.CharacterInput
{
	/// <summary>Controller key bits. The k* names are the game's meaning of the touch buttons.</summary>
	[Flags]
	public enum KeyValueEnum : uint
	{
		NULL = 0,
		NONE = 0,
		DIRECT_UP = 1u << 0,
		DIRECT_DOWN = 1u << 1,
		DIRECT_LEFT = 1u << 2,
		DIRECT_RIGHT = 1u << 3,
		BUTTON_1 = 1u << 4,
		BUTTON_2 = 1u << 5,
		BUTTON_3 = 1u << 6,
		BUTTON_4 = 1u << 7,
		BUTTON_5 = 1u << 8,
		BUTTON_6 = 1u << 9,
		BUTTON_7 = 1u << 10,
		BUTTON_8 = 1u << 11,
		BUTTON_9 = 1u << 12,
		BUTTON_10 = 1u << 13,
		BUTTON_11 = 1u << 14,
		START = 1u << 15,
		SELECT = 1u << 16,
		CHANGE_VIEW = 1u << 17,
		SWIPE_UP = 1u << 18,
		SWIPE_DOWN = 1u << 19,
		SWIPE_LEFT = 1u << 20,
		SWIPE_RIGHT = 1u << 21,
		NOT_DEFINED = 0xffffffff,

		kLeft = DIRECT_LEFT,        // step backward
		kRight = DIRECT_RIGHT,      // step forward
		kAtack1 = BUTTON_5,         // tap: short attack
		kCharging = BUTTON_6,       // held: charged dash attack
		kBlock = BUTTON_7,          // held: guard (left panel)
		kBigAttack1 = BUTTON_1,     // card slots 0..4
		kBigAttack2 = BUTTON_2,
		kBigAttack3 = BUTTON_3,
		kBigAttack4 = BUTTON_10,
		kBigAttack5 = BUTTON_11,
	}
}

namespace ZalviDor.BattleCore.Constants
{
	public enum PlayerCharacterAttribute
	{
		Support = 0,
		Physical,
		Power,
		Energy,
		Orb,
	}

	/// <summary>Indices into BattleCorePlayerInterface.getFlagArray().</summary>
	public enum PlayerCharacterFlag
	{
		/// <summary>Set while the player is raged (its attack bonus is on).</summary>
		FLAG_OFFENCE_BUFF_PRIMARY = 0,
		/// <summary>Set for a moment after the player blocked a card attack.</summary>
		FLAG_BLOCK_IS_WAZA_PERFORMED,
		FLAG_NUM,
	}
}
