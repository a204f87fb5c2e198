using ZalviDor.Common.Utils;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using System.Linq;
using GooglePlayGames.BasicApi;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using GooglePlayGames;

namespace Jalrivia.GameSystem.Services
{
	/// <summary>
	/// FirstPartyService Handles Achievement Reporting and Social Interaction with Google Play.
	/// Only pertinent to OS's that implement GooglePlayGames API.
	/// </summary>
	public class FirstPartyService : BaseMonoBehaviour
	{
		/// <summary>
		/// One shared callback that SetOnReportedCb replaces; it is invoked by achievement reports
		/// and by the report and load error handlers alike.
		/// </summary>
		private Action<bool> OnReportedCb;
		private static FirstPartyService instance;

		/// <summary>
		/// Persisted at Critical priority so that a refusal made on one launch still applies on
		/// later launches.
		/// </summary>
		PersistentValue<bool> RefusedToSignIn = new PersistentValue<bool>(Priority.Critical, "RefusedToSignIn", false);

		#region Externals

		[DllImport("__Internal")]
		static extern void reportAchievementWithID(string achievementID);


		#endregion

		#region Accessibility

		/// <summary>
		/// While the lookup returns null it is repeated on each access; the first non-null result
		/// is cached.
		/// </summary>
		public static FirstPartyService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = ServiceLocator.Get<FirstPartyService>();
				}
				return instance;
			}
		}

		#endregion

		#region Unity Functions
		/// <summary>
		/// Service is awake
		/// </summary>
		void Awake()
		{
			this.Initialize();
		}


		/// <summary>
		/// setup authenticate and initial settings.
		/// </summary>
		public void Initialize()
		{
			// Activating GooglePlayService
			PlayGamesPlatform.Activate();

			bool signInAttempted = false;

			// An explicit sign-in is attempted whenever the player has accepted sign-in, even
			// after an earlier refusal. In every other case the silent path below runs instead.
			if (!RefusedToSignIn.Value || PlayerService.Instance.DidAcceptSignIn())
			{
				if (PlayerService.Instance.DidAcceptSignIn())
				{
					signInAttempted = true;
					SignIn(
						() =>
						{
							PlayerService.Instance.SetPlayerSignedIn(true);
						},
						() =>
						{
							PlayerService.Instance.SetPlayerSignedIn(false);
						}
					);
				}
				else
				{
					// Stored; an acceptance on a later launch still takes the explicit path above.
					RefusedToSignIn.Value = true;
				}
			}

			if (!signInAttempted)
			{
				SilentSignIn(
					(bool success) =>
					{
						PlayerService.Instance.SetPlayerSignedIn(success);
					}
				);
			}
		}


		/// <summary>
		/// Returns local authenticated status
		/// </summary>
		public bool IsPlayerAunthenticated
		{
			get
			{
				// The player counts as signed in if either the Unity Social layer or the Play
				// Games instance reports so.
				return Social.localUser.authenticated || PlayGamesPlatform.Instance.IsAuthenticated();
			}
		}


		/// <summary>
		/// SignIN using the the Game's built in method that authenticate based on the platform's user
		/// </summary>
		public void SignIn(Action OnSuccess, Action OnFail)
		{
			Social.localUser.Authenticate((bool success) =>
			{
				if (success)
				{
					OnSuccess.Invoke();
				}
				else
				{
					OnFail.Invoke();
				}
			});
		}


		/// <summary>
		/// Silent login prompt when the app starts up.
		/// </summary>
		public void SilentSignIn(Action<bool> onLoginCb)
		{
			/* GooglePlayService handles both Silent/Explicit Auth programatically */
			GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
			{
				// The second argument to Authenticate requests silent mode, so no UI is shown. A
				// failure only reports false to the callback.
				onLoginCb.Invoke(success);
			}, true);
		}


		/// <summary>
		/// Sign out of Google Play
		/// </summary>
		public void SignOut(Action<bool> onLogOutCb)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			// The callback always receives true, whatever the outcome of SignOut.
			onLogOutCb?.Invoke(true);
		}

		#endregion

		#region Achievements

		/// <summary>
		/// Reporting Achievement Implementation
		/// </summary>
		public void ReportAchievementUnlocked(string achievementId)
		{
			D.Log("FirstPartyService: Report Achievement : " + achievementId);

			// A progress value of 100 marks the achievement as fully unlocked. The result goes
			// only to the callback set through SetOnReportedCb, if any.
			Social.ReportProgress(achievementId, 100, (success) =>
			{
				this.OnReportedCb?.Invoke(success);
			});
		}


		/// <summary>
		/// Displays native achievement popup.
		/// </summary>
		public void DisplayAchievementsUI()
		{
			Social.ShowAchievementsUI();
		}


		/// <summary>
		/// Set a callback for achievement reporting
		/// </summary>
		public void SetOnReportedCb(Action<bool> onReportedCB)
		{
			this.OnReportedCb = onReportedCB;
		}


		public void LoadUnlockedAchievements()
		{
		}


		public void ResetAllAchievements()
		{
		}


		/// <summary>
		/// Handler for error achievement reporting 
		/// </summary>
		private void AchievementReportError(string msg)
		{
			this.AchievementError(msg);
			this.OnReportedCb?.Invoke(false);
		}


		/// <summary>
		/// Handler for success achievement reporting 
		/// </summary>
		private void AchievementReportSuccess(string msg)
		{
			D.Log("FirstPartyService: Achievement success : " + msg);
			this.OnReportedCb?.Invoke(true);
		}


		/// <summary>
		/// Handler for achievement loading error for internal functions.
		/// </summary>
		private void AchievementLoadError(string msg)
		{
			this.AchievementError(msg);
			this.OnReportedCb?.Invoke(false);
		}


		/// <summary>
		/// Core fail case
		/// </summary>
		private void AchievementError(string msg)
		{
			D.Log("FirstPartyService: Achievement error : " + msg);
		}


		/// <summary>
		/// Receives the '|'-separated list of unlocked achievements from the native bridge and logs it.
		/// </summary>
		/// <param name="achievementsString"></param>
		void DidLoadAchievementsFromNative(string achievementsString)
		{
			// An empty string yields one empty entry, and a null string throws on Split.
			List<string> achievements = new List<string>();
			achievements = achievementsString.Split('|').ToList();

			D.Log(achievementsString);
		}


		#endregion
	}
}
