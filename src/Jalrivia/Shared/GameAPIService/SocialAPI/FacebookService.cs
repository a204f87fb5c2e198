/*
 * Offers Facebook login as a MonoBehaviour service. FacebookAuth succeeds at once if the Facebook
 * SDK already has a logged-in user. Otherwise it asks for read permissions and maps the SDK's
 * login result onto the success or failure callback, with a cancel counted as a failure.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Facebook.Unity;
using UnityEngine;

namespace Jalrivia.Shared.GameAPIService.SocialAPI
{
    public class FacebookService : BaseMonoBehaviour, IFacebookService
    {
        private static FacebookService instance;

        /// <summary>
        /// Resolved lazily from ServiceLocator on first access. Any exception from the lookup is
        /// swallowed, so this returns null and the lookup is tried again on the next access.
        /// </summary>
        public static FacebookService Instance
        {
            get
            {
                if (instance == null)
                    try
                    {
                        instance = ServiceLocator.Get<FacebookService>();
                    }
                    catch
                    {
                    }

                return instance;
            }
        }

        public void FacebookAuth(Action OnSuccess, Action<string> OnFail)
        {
            if(FB.IsLoggedIn)
            {
                OnSuccess();            
                return;
            }

            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, (ILoginResult loginResult) =>
            {
                if (loginResult.Error != null)
                {
                    OnFail(loginResult.Error);
                }
                else if (loginResult.Cancelled)
                {
                    OnFail("Player canceled login action!");
                }
                else
                {
                    OnSuccess();
                }
            });
        }

    }
}
