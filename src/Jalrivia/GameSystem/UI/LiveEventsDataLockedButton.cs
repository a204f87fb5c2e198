/*
 * Button that is locked while live-event data is being fetched, showing a loading icon meanwhile.
 * It follows the FetchingLiveEvents signal through OnFetch and defers to an optional level lock
 * button.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class LiveEventsDataLockedButton : LockedButton
    {
        public LockedButton LevelLockButton;

        public GameObject LoadingIcon;

        bool fetchingData;

        public override bool IsLocked()
        {
            // While the level lock applies, this lock reports unlocked, so the loading state does
            // not stack on top of the level lock.
            if (LevelLockButton != null && LevelLockButton.IsLocked())
            {
                return false;
            }

            return fetchingData;
        }
        public override void OnLockClicked()
        {
            // Empty: Player should never want to click the button while its fetching data
        }

        public override void Lock()
        {
            base.Lock();

            LoadingIcon.SetActiveSafe(true);
        }

        public override void Unlock()
        {
            base.Unlock();

            LoadingIcon.SetActiveSafe(false);
        }

        protected override void Awake()
        {
            base.Awake();

            LiveEventsService.Instance.FetchingLiveEvents.Connect(OnFetch, false);
            if (IsLocked())
            {
                Lock();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            LiveEventsService.Instance.FetchingLiveEvents.Disconnect(OnFetch);
        }

        void OnFetch(bool val)
        {
            // Only a real change of the fetch flag refreshes the UI, so repeated signals with the
            // same value do nothing.
            if (fetchingData != val)
            {
                fetchingData = val;
                Refresh(); // Toggle UI
            }
        }
    }
}
