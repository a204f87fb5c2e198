// Stand-in for the Google Play Games plug-in: activates, and is never signed in.
using System;

namespace GooglePlayGames.BasicApi
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}

namespace GooglePlayGames
{
	public partial class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public bool IsAuthenticated() { return false; }

		// Sign-in always fails (silent or not).
		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (callback != null) callback(false);
		}

		public void SignOut() { }
	}
}
