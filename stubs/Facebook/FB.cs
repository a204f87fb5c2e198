// Stand-in for the Facebook SDK: initialises, is never logged in, and answers a login with a cancelled result.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public partial class AccessToken
	{
		public string TokenString { get; private set; }

		// No session: always null.
		public static AccessToken CurrentAccessToken { get; private set; }
	}

	internal class LoginResult : ILoginResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return true; } }
	}

	public static partial class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		/// <summary>
		/// Never calls onHideUnity, while the real SDK calls it when its own screens hide or reveal
		/// the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new LoginResult());
		}
	}
}
