/*
 * Builds MessageDialogConfig objects for the message box. Each class fills in a prefab, a button
 * layout, a title, a message and button labels in its constructor. It then wires the button events
 * so the dialog dismisses itself and reports to an optional callback. The caller reads the public
 * config field and hands it to the code that shows the dialog; DialogModel does this through the
 * ViewManager.
 */
using System;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Single-button dialog on the shared generic prefab; the button text is used exactly as given,
    /// with no localization lookup.
    /// </summary>
    public class GenericOkDialog
    {
        public MessageDialogConfig config;
        public GenericOkDialog(string title, string message, string buttonText, Action callback)
        {
            config = new MessageDialogConfig()
            {
                prefabName = "Dialogs/pGenericDialog",
                buttonType = MessageDialogConfig.ButtonType.OK,
                title = title,
                message = message,
                okButton = buttonText
            };
            // Dismiss is called before the callback runs; with a null callback the button only
            // dismisses the dialog.
            config.onClickYes += (dialog) =>
            {
                dialog.Dismiss();
                if (callback != null){
                    callback();
                }
            };
        }
    }

    public class CustomOkDialog
    {
        public MessageDialogConfig config;
        /// <summary>
        /// The caller chooses the prefab, and buttonText is a localization key that is resolved
        /// here, unlike GenericOkDialog, which uses its text as given.
        /// </summary>
        public CustomOkDialog(string title, string message , string buttonText, string prefabName, Action callback)
        {
            config = new MessageDialogConfig()
            {
                prefabName = prefabName,
                buttonType = MessageDialogConfig.ButtonType.OK,
                title = title,
                message = message,
                okButton = Jalrivia.Shared.Localization.Localization.Get(buttonText)
            };
            config.onClickYes += (dialog) =>
            {
                dialog.Dismiss();
                if (callback != null){
                    callback();
                }
            };
        }
    }

    public class GenericYesNoDialog
    {
        public MessageDialogConfig config;
        /// <summary>
        /// Reports the choice as true for Yes and false for No. Unlike the OK dialogs, the callback
        /// runs before Dismiss on both buttons.
        /// </summary>
        public GenericYesNoDialog(string title, string message, string yesText, string noText, Action<bool> callback)
        {
            config = new MessageDialogConfig()
            {
                prefabName = "Dialogs/pGenericDialog",
                buttonType = MessageDialogConfig.ButtonType.YESNO,
                title = title,
                message = message,
                noButton = noText,
                yesButton = yesText
            };
            config.onClickYes += (dialog) =>
            {
                if (callback != null){
                    callback(true);
                }
                dialog.Dismiss();
            };
            config.onClickNo += (dialog) =>
            {
                if (callback != null){
                    callback(false);
                }
                dialog.Dismiss();
            };
        }
    }
}
