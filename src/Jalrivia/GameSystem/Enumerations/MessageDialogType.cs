/*
 * Integer codes for dialog kinds (1 to 7) and dialog buttons (0 to 2); the two groups share
 * values, so a code only has meaning within its own group.
 */
namespace Jalrivia.GameSystem.Enumerations
{
	class MessageDialogType
	{
		public const int DIALOG_LOGINFAILED = 1;
		public const int DIALOG_REGISTERFAILED = 2;
		public const int DIALOG_REGISTERSUCCESS = 3;
		public const int DIALOG_CREATECOMPANYSUCCESS = 4;
		public const int DIALOG_WELCOMEBACK = 5;
		public const int DIALOG_CONFIRMQUIT = 6;
		public const int DIALOG_MATCHCOMPLETE = 7;
		public const int DIALOGBUTTON_YES = 0;
		public const int DIALOGBUTTON_NO = 1;
		public const int DIALOGBUTTON_OK = 2;
	}
}
