/*
 * Dialog with title, content and okay texts. Pressing okay hides it and broadcasts
 * StorePackEnableMsg with true.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.UI
{
    public class StoreVaulltSelector : BaseMonoBehaviour
    {
        public Text TitleText;
        public Text ContentText;
        public Text OkayText;

        public void OnOkayPressed()
        {
            gameObject.SetActive(false);

            Messenger.Broadcast<bool>("StorePackEnableMsg", true);
        }
    }
}
