using Jalrivia.Shared.Views.Components;
using System;

namespace Jalrivia.Shared.Views.Components
{
    /// <summary>
    /// This object is used to encapsulate the MessageDialog configuration parameters.
    /// </summary>
    public class MessageDialogConfig
    {
        /// <summary>
        /// Values of buttonType (the MessageDialog button layouts).
        /// </summary>
        public static class ButtonType
        {
            public const int YESNO = MessageDialog.BUTTON_YESNO;
            public const int OK = MessageDialog.BUTTON_OK;
        }

        /// <summary>
        /// Plain data holder; every field has a default, so a caller sets only what differs.
        /// </summary>
        public int dialogID;

        /// <summary>
        /// Used unless the caller supplies another prefab name.
        /// </summary>
        public string prefabName = "pMessageBox";

        public string title = string.Empty;

        public string message = string.Empty;

        public int buttonType = 1;

        public string okButton = string.Empty;

        public string yesButton = string.Empty;

        public string noButton = string.Empty;

        public System.Action<MessageDialog> onClickYes;

        public System.Action<MessageDialog> onClickNo;

        public int errorType;
    }
}
