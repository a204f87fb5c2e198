/*
 * Static entry points that show the game's standard dialogs: error and retry prompts,
 * client-update and fatal-error notices, a linked-account notice, and generic OK, yes/no and short
 * warning boxes. Each helper builds a config through the dialog classes and passes it to the
 * ViewManager singleton's ShowMessageBox. The retry prompt keeps static state so that failures
 * arriving together share one dialog. The update, fatal-error and linked-account notices call
 * QuitGame when their button is pressed.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.Managers;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class DialogModel
    {
        /// <summary>
        /// Static, so every caller shares it: true from the moment a retry dialog is shown until
        /// its Retry button is pressed.
        /// </summary>
        private static bool retryInProgress = false;
        /// <summary>
        /// Callbacks waiting on the open retry dialog; for example, three failures before Retry
        /// leave three entries, which then run in arrival order.
        /// </summary>
        private static List<Action> retryCallbacks = new List<Action>();
        /// <summary>
        /// A failure that arrives while the retry dialog is open only queues its callback, so one
        /// dialog serves them all. Pressing Retry clears the queue and the flag, then runs every
        /// queued callback in order. The error text is neither shown nor logged.
        /// </summary>
        public static void ShowTryAgainDialog(string error, Action RetryCallback)
        {
            retryCallbacks.Add(RetryCallback);
            if (!retryInProgress){

                retryInProgress = true;
                string title = "Error";
                string message = "Check network and try again";
                string buttonText = "Retry";
                DialogModel.ShowGenericOkDialog(title, message, buttonText, () =>
                {
                    // Copying, clearing the list and resetting the flag before invoking means a
                    // callback that fails again reaches ShowTryAgainDialog with an empty queue and
                    // gets a fresh dialog. It is not added to the list being iterated.
                    List<Action> pending = new List<Action>(retryCallbacks);
                    retryCallbacks.Clear();
                    retryInProgress = false;
                    foreach (Action callback in pending)
                    {
                        callback.Invoke();
                    }
                });
            }
        }

        /// <summary>
        /// The error string goes only to D.Error; the player sees a fixed message with an OK button
        /// and no callback.
        /// </summary>
        public static void ShowTryAgainLaterDialog(string error)
        {
            D.Error(error);
            string title = "Error";
            string message = "Unexpected Error occured! Please try again later.";
            string buttonText = "OK";
            DialogModel.ShowGenericOkDialog(title, message, buttonText);
        }


        /// <summary>
        /// Pressing OK calls QuitGame; there is no path that keeps playing.
        /// </summary>
        public static void ShowUpdateClientDialog()
        {
            string title = "Error";
            string message = "Your client is out of date! Please update to latest!";
            string buttonText = "OK";
            DialogModel.ShowGenericOkDialog(title, message, buttonText,() => QuitGame());
        }

        public static void ShowFatalErrorClientDialog()
        {
            string title = "Fatal Error";
            string message = "Game will shutdown. Please try restarting it...";
            string buttonText = "OK";
            DialogModel.ShowGenericOkDialog(title, message, buttonText, () => QuitGame());
        }

        /// <summary>
        /// Like the update notice, pressing OK here calls QuitGame.
        /// </summary>
        public static void ShowCloudSaveRestart()
        {
            string title = "Already Linked";
            string message = "We found another account linked with this Facebook. We're going to try and open a new session with the existing account. Please re-open the game!";
            string buttonText = "OK";
            DialogModel.ShowGenericOkDialog(title, message, buttonText, () => QuitGame());
        }

        public static void ShowGenericOkDialog(string title, string message, string buttonText, Action callback = null)
        {
            var config = new GenericOkDialog(title, message, buttonText, callback).config;
            Jalrivia.Shared.Base.Singleton<ViewManager>.Instance.ShowMessageBox(config);
        }

        public static void ShowGenericYesNoDialog(string title, string message, string yesText, string noText, Action<bool> callback)
        {
            var config = new GenericYesNoDialog(title, message, yesText, noText, callback).config;
            Jalrivia.Shared.Base.Singleton<ViewManager>.Instance.ShowMessageBox(config);
        }

        /// <summary>
        /// The message fills the title slot and the body is a single space, on the short-dialog
        /// prefab. Because CustomOkDialog is used, buttonText is treated as a localization key.
        /// </summary>
        public static void ShowWarningDialog(string message, string buttonText, Action callback = null)
        {
            var config = new CustomOkDialog(message, " ", buttonText, "Dialogs/pShortDialog", callback).config;
            Jalrivia.Shared.Base.Singleton<ViewManager>.Instance.ShowMessageBox(config);
        }

        /// <summary>
        /// Application.Quit does nothing inside the Unity editor, so these notices only close a
        /// built player.
        /// </summary>
        private static void QuitGame()
        {
            Application.Quit();
        }
    }
}
