/*
 * Button that stays locked until the player's level unlocks a given feature, with the lock state
 * read from UserAccountService. Level changes only mark the button. The unlock itself waits for
 * the next OnEnable, where a timer waits VFXDelay seconds, turns on the unlock effect and calls
 * Unlock.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class LevelLockedButton : LockedButton
    {
        public LevelDefinition.eLevelLockedFeature Feature;

        public GameObject UnlockedVFXParent;
        public float VFXDelay = 1f;

        int unlockLevel;
        bool stateChanged;

        public override bool IsLocked()
        {
            return !UserAccountService.Instance.IsFeatureUnlocked(Feature);
        }

        public override void OnLockClicked()
        {
            DialogModel.ShowGenericOkDialog("Level Locked", string.Format("You need to achieve level {0} to unlock this feature", unlockLevel), "OK");
        }

        protected override void Awake()
        {
            base.Awake();

            // Cached once for the locked-dialog message; later changes are not reread.
            unlockLevel = UserAccountService.Instance.GetLevelForUnlock(Feature);

            if (UnlockedVFXParent != null)
            {
                UnlockedVFXParent.SetActiveSafe(false);
            }

            UserAccountService.Instance.Level.Connect(LevelChanged, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Creates a new GameObject to host the CountDownTimer for each pending unlock.
            if (stateChanged)
            {
                var runAfterEnablingObject = new GameObject().AddComponent<CountDownTimer>();
                runAfterEnablingObject.OnComplete = () =>
                {
                    // Turn on Unlocked VFX and Remove Custom Lock
                    if (UnlockedVFXParent != null)
                    {
                        UnlockedVFXParent.SetActiveSafe(true);
                    }

                    Unlock();
                };
                runAfterEnablingObject.DurationSec = VFXDelay;
                runAfterEnablingObject.StartTimer();
            }

            // Cleared on every enable, so a change triggers the effect only on the first enable
            // after it.
            stateChanged = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (UnlockedVFXParent != null)
            {
                UnlockedVFXParent.SetActiveSafe(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UserAccountService.Instance.Level.Disconnect(LevelChanged);
        }

        void LevelChanged(int level)
        {
            // Any level change while the feature is unlocked sets the flag, not only the change
            // that crossed the unlock level.
            if (UserAccountService.Instance.IsFeatureUnlocked(Feature))
            {
                stateChanged = true;
            }
        }
    }
}
