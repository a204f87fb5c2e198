// Stand-in for the native fighting engine's wrapper: the game-side callbacks the engine calls while
// it ticks, and the resource-load request/answer queue.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
	/// <summary>
	/// The game derives from this and registers itself with SetFuncs(true). Engine.Tick then calls
	/// ExecBeforeProc (first tick of a frame), GetPlayerInput, RequestEvent for every engine event,
	/// and ExecAfterProc (every tick).
	/// </summary>
	public abstract class BattleCoreExtInterfaceCSharp : IDisposable
	{
		public void SetFuncs(bool enable)
		{
			if (enable)
				Engine.s_ext = this;
			else if (Engine.s_ext == this)
				Engine.s_ext = null;
		}

		public void Dispose() { SetFuncs(false); }

		protected virtual void ReleaseResource(int handle) { }
		protected virtual void OutputTTY(string str) { }
		protected virtual void DrawDebugLine(ref Vector p0, ref Vector p1, DebugColor color) { }
		protected virtual void DrawDebugSphere(ref Vector center, ref Vector scale, DebugColor color) { }
		protected virtual void DrawDebugCylinder(ref Vector center, ref Vector scale, DebugColor color) { }
		protected virtual void DrawDebugBox(ref Transform transform, DebugColor color) { }
		protected virtual void ExecBeforeProc() { }
		protected virtual uint GetPlayerInput(int player_no) { return 0; }
		protected virtual uint GetDebugInput(int index) { return 0; }
		protected virtual void ExecAfterProc() { }
		protected virtual void DisplayDebugStringOneTime(float time, DebugColor color, string str) { }
		protected virtual void DisplayDebugString(float x, float y, DebugColor color, string str) { }
		/// <summary>An engine event: id, the player it concerns, its payload, and an event type.</summary>
		protected virtual void RequestEvent(string id, int request_player_no, IntPtr data, uint data_size, uint type, uint priority) { }

		// The engine's calls into the overrides.
		internal void CallExecBeforeProc() { ExecBeforeProc(); }
		internal void CallExecAfterProc() { ExecAfterProc(); }
		internal uint CallGetPlayerInput(int player_no) { return GetPlayerInput(player_no); }
		internal void CallReleaseResource(int handle) { ReleaseResource(handle); }
		internal void CallRequestEvent(string id, int player, IntPtr data, uint size, uint type) { RequestEvent(id, player, data, size, type, 0); }
	}

	/// <summary>
	/// The engine queues the files it needs; the game takes each with GetLoadResourceRequest, loads
	/// it and answers with SetLoadResourceResult (bytes, or a 4-byte object handle for models).
	/// </summary>
	public static class BattleCoreExtInterfaceDLLFuncs
	{
		internal class Request
		{
			public int no, type, player;
			public IntPtr name;
			public bool sent, answered, error;
			public byte[] data;
		}

		internal static readonly List<Request> s_requests = new List<Request>();
		internal static bool s_stopped;
		static int s_next_no;

		internal static void Add(int type, string name, int player)
		{
			s_requests.Add(new Request { no = s_next_no++, type = type, player = player, name = Marshal.StringToHGlobalAnsi(name) });
		}

		internal static void Clear()
		{
			foreach (Request r in s_requests)
				Marshal.FreeHGlobal(r.name);
			s_requests.Clear();
			s_stopped = false;
		}

		/// <summary>Next request number, or -1 when none is waiting.</summary>
		public static int GetLoadResourceRequest(out int type, out IntPtr name, out int priority)
		{
			foreach (Request r in s_requests)
			{
				if (!r.sent && !s_stopped)
				{
					r.sent = true;
					type = r.type;
					name = r.name;
					priority = 0;
					return r.no;
				}
			}
			type = 0;
			name = IntPtr.Zero;
			priority = 0;
			return -1;
		}

		public static void SetLoadResourceResult(int req_no, bool is_error, byte[] data, uint size)
		{
			Request r = s_requests.Find(x => x.no == req_no);
			if (r == null)
				return;
			r.answered = true;
			r.error = is_error;
			r.data = new byte[is_error || data == null ? 0 : Math.Min(size, (uint)data.Length)];
			if (r.data.Length > 0)
				Array.Copy(data, r.data, r.data.Length);
		}

		/// <summary>No more requests are handed out; the ones not answered count as failed.</summary>
		public static void StopLoadResourceRequest() { s_stopped = true; }
	}
}
