/*
 * Tutorial action that opens the welcome dialog, initializes its WelcomeScreenView and ends once
 * the dialog is dismissed. The dialog prefab must carry a WelcomeScreenView component.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class WelcomeScreenTask : TutorialBaseTask
    {
        protected override void OnExecute()
        {
            Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowDialog("Dialogs/WelcomeScreenDialog", dialog =>
              {
                  var welcomeScreen = dialog.GetComponent<WelcomeScreenView>();
                  welcomeScreen.gameObject.SetActiveSafe(true);
                  welcomeScreen.Initialize();

                  dialog.OnDismiss += dismissed =>
                  {
                      EndAction();
                  };
              });
        }
    }
}
