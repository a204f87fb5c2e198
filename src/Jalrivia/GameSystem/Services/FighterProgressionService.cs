/*
 * Keeps each FighterInfo's level, skill points and max HP in step with the server. The two static
 * helpers fill progress from character data already loaded, or set defaults of level 1 and 1 skill
 * point when no record exists. UnlockFighterLevel runs the unlockFighterLevel remote function for
 * one fighter instance and copies the returned progression onto the local object. Initialize must
 * run first, because it is what fetches the remote code service.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Newtonsoft.Json;
using System;

namespace Jalrivia.GameSystem.Services
{
    public class FighterProgressionService : BaseMonoBehaviour
    {
        #region Private Fields

        /// <summary>
        /// Cached singleton, resolved lazily from the ServiceLocator by the Instance getter below.
        /// </summary>
        private static FighterProgressionService instance;

        private IRemoteCode remoteCodeService;

        #endregion

        #region Public Properties

        public static FighterProgressionService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<FighterProgressionService>();
                }

                return instance;
            }
        }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            // Unlike services that receive their dependencies in Initialize, this one fetches the
            // remote code service itself from the ServiceLocator.
            this.remoteCodeService = ServiceLocator.Get<IRemoteCode>();
        }

        /// <summary>
        /// A character with no progress record leaves the FighterInfo untouched; level and skill
        /// points are copied only when Progress is present.
        /// </summary>
        public static void SetProgressFromCharacterInfo(FighterInfo fighterInfo, FightingService.Character characterInfo)
        {
            FightingService.Progression progressInfo = characterInfo.Progress; 

            if (progressInfo != null)
            {
                fighterInfo.FighterLevel = progressInfo.Level;
                fighterInfo.SkillPoints = progressInfo.SkillPoints;
            }
        }

        public static void SetInitialProgress(FighterInfo fighterInfo)
        {
            // if no record available, assume level starts at 1, skill points 1
            fighterInfo.FighterLevel = 1;
            // Logs a warning with the instance id so fighters missing backend progression can be
            // traced.
            fighterInfo.SkillPoints = 1;
            D.Warn("Fighter progression not available in backend for fighter instance " + fighterInfo.InstanceId);
        }

        /// <summary>
        /// On success, level and skill points come from the returned progress and max HP from the
        /// cached info, and OnSuccess runs only after all three are set.
        /// </summary>
        public void UnlockFighterLevel(FighterInfo fighterInfo, Action OnSuccess, Action<string> OnFail)
        {
            this.UnlockFighterLevelCall(fighterInfo.InstanceId, (FightingService.Character result) =>
            {
                fighterInfo.FighterLevel = result.Progress.Level;
                fighterInfo.SkillPoints = result.Progress.SkillPoints;
                fighterInfo.FighterHPMax = result.CachedInfo.MaxHP;

                OnSuccess();
            },
            OnFail);
        }

        #endregion

        #region Private Methods

        private void UnlockFighterLevelCall(string fighterInstanceId, Action<FightingService.Character> OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("unlockFighterLevel", new { fighterInstanceId = fighterInstanceId }),
            delegate (object result)
            {
                FightingService.Character fighter = JsonConvert.DeserializeObject<FightingService.Character>(result.ToString());
                // A reply that parses to null, such as the JSON literal null, goes to OnFail, so
                // the success path never gets a null character.
                if (fighter != null)
                {
                    OnSuccess(fighter);
                }
                else
                {
                    OnFail("[UnlockFighterLevel] Empty Response!");
                }
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                // Hands the retry callback to the try-again dialog so the player can reissue the
                // unlock request.
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        #endregion
    }
}
