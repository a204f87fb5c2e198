/*
 * Fills a new-character panel from a FighterInfo and closes it from the back button. Initialize
 * sets the title, element image, portrait and bio, hides the info section and wires the back
 * button. Closing deactivates the object before the finished callback runs.
 */
using UnityEngine;
using Jalrivia.Shared.Utils;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Definitions;
using Jalrivia.GameSystem.Services;
using System;

namespace Jalrivia.GameSystem.UI
{
    public class NewCharacterDisplayController : MonoBehaviour
    {
        public NewCharacterDisplayView View { get; private set; }
        private Action OnFinishedDisplay;
        private FighterInfo info;

        void Awake()
        {
            View = GetComponent<NewCharacterDisplayView>();
        }

        public void Initialize(FighterInfo info, Action onClickFinished)
        {
            this.info = info;
            OnFinishedDisplay = onClickFinished;

            View.BackButton.onClick.AddListener(() => FinishDisplay());
            View.Title.text = this.info.FighterDefinition.Name;
            View.Element.sprite = ElementDefinition.GetElementImageForFighter(this.info.FighterDefinition);
            View.Icon.sprite = this.info.GetSmallPortrait();
            // A format string with a single placeholder yields just the fighter name.
            View.Bio.text = string.Format("{0}", this.info.FighterDefinition.Name);
            View.InfoContainer.SetActive(false);
        }

        public void ToggleInfoView()
        {
            // Uses activeInHierarchy, so a container under an inactive parent reads as hidden and
            // gets switched on.
            View.InfoContainer.SetActive(!View.InfoContainer.activeInHierarchy);
        }

        void FinishDisplay()
        {
            // The panel is already inactive when the callback runs.
            CloseDisplay();

            if (OnFinishedDisplay != null)
            {
                OnFinishedDisplay();
            }
        }

        void CloseDisplay()
        {
            gameObject.SetActiveSafe(false);
        }
    }
}
