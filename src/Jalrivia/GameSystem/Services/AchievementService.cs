/*
 * Keeps the player's achievement list in step with the backend. Initialize fills
 * FightingService.Instance.PlayerInfo.Achievements with one AchievementInfo per metadata
 * definition, then requests the backend list and updates the matching entries by MetadataId. Later
 * changes arrive through the augmented-response message, which is listened to from Initialize
 * until OnDestroy. After either path updates entries, AchievementsUpdated is set to true, and
 * NumberUnclaimedAchievements counts the claimable ones from the same list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Tools;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.Services
{
	public class AchievementService : BaseMonoBehaviour
	{
        #region - singleton pattern start -
        private static AchievementService instance;

        public AchievementService() { }

        /// <summary>
        /// Resolved from ServiceLocator on first access and cached afterwards.
        /// </summary>
        public static AchievementService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<AchievementService>();
                }
                return instance;
            }
        }
        #endregion

        public ObservableValue<bool> AchievementsUpdated {get; set;}

        public void Initialize()
        {
            // Local entries must exist before the request, because the response only updates
            // entries already in the list.
            List<AchievementDefinition> achievementDefinitions = GameDataStore.Instance.AchievementMap.Values.ToList();
            GenerateAchievementsFromMetadata(achievementDefinitions);

            GetAchievements(
                () =>
                {
                    D.Log("Successfully pulled achievements at Game Load!");
                    // Whatever counts claimable achievements (the badge) counts again on the list.
                    AchievementsUpdated.Value = true;
                },
                (string error) =>
                {
                    D.Error(error);
                }
            );

            // Created after the request is sent; the success callback writes its Value, so it has
            // to exist by the time the response arrives.
            AchievementsUpdated = new ObservableValue<bool>();

            Messenger.AddListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, OnAugmentedResponse);
        }

        /// <summary>
        /// Removes the listener added in Initialize so no messages reach a destroyed service.
        /// </summary>
        protected override void OnDestroy()
        {
            Messenger.RemoveListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, OnAugmentedResponse);

            base.OnDestroy();
        }

        /// <summary>
        /// Each request opens a "GetAchievements" notification that both the success and the
        /// failure callback close. On success each backend entry is matched to a local one by
        /// definition Id. Unknown IDs only log a warning, and an exception on one entry is logged
        /// without stopping the rest, so OnSuccess runs even when some entries failed. The retry
        /// callback shows a try-again dialog and returns true.
        /// </summary>
        public void GetAchievements(Action OnSuccess, Action<string> OnFail)
        {
            BeService backendService = ServiceLocator.Get<BeService>();

            NetworkInfoController networkInfoController = Singleton<ControllerManager>.Instance.FindControllerOfType<NetworkInfoController>();
            
            // Registration is skipped when no NetworkInfoController is present.
            if (networkInfoController != null)
            {
                networkInfoController.RegisterNonblockableRequest("Achievements");
            }

            NotificationService.RequestStart("GetAchievements");

            backendService.TypedRequest<BeAchievementsResponse>(BeMethod.GET, "/client/achievements/list", null, null,
                (TypedBeResponse<BeAchievementsResponse> resp) =>
                {
                    List<BeAchievementsResponse.BeAchievementResponse> achievementResponses = resp.Content.Response.Achievements;
                    List<AchievementInfo> achievementInfos = FightingService.Instance.PlayerInfo.Achievements;

                    for (int i = 0; i < achievementResponses.Count; i++)
                    {
                        try
                        {
                            AchievementInfo matchingAchievementInfo = achievementInfos.FirstOrDefault(x => x.AchievementDefinition.Id == achievementResponses[i].MetadataId);
                            if (matchingAchievementInfo != null)
                            {
                                matchingAchievementInfo.UpdateAchievement(achievementResponses[i]);
                            }
                            else
                            {
                                D.Warn("Backend achievement not found in metadata. ID: " + achievementResponses[i].MetadataId);
                            }
                        }
                        catch (Exception ex)
                        {
                            D.Error(string.Format("failed to deserialize metadataID {0}: {1}", resp.Content.Response.Achievements[i].MetadataId, ex.Message));
                        }
                    }

                    NotificationService.RequestEnd("GetAchievements");
                    OnSuccess();
                },
                (BeResponse resp) =>
                {
                    NotificationService.RequestEnd("GetAchievements");
                    OnFail("Error - Failed to get Achievements");
                },
                (Action retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retryCallback);
                    return true;
                },
                true
            );
        }

        /// <summary>
        /// Counts entries that are Completed but not yet Collected.
        /// </summary>
        public int NumberUnclaimedAchievements()
        {
            int unclaimedAchievements = 0;
            List<AchievementInfo> playerAchievements = FightingService.Instance.PlayerInfo.Achievements;
            foreach (AchievementInfo achievement in playerAchievements)
            {
                if (achievement.Completed && !achievement.Collected)
                {
                    unclaimedAchievements++;
                }
            }
            return unclaimedAchievements;
        }

        /// <summary>
        /// Appends one entry per definition; entries already in the list are kept.
        /// </summary>
        private void GenerateAchievementsFromMetadata(List<AchievementDefinition> achievementDefinitions)
        {
            for (int i = 0; i < achievementDefinitions.Count; i++)
            {
                AchievementInfo achievementInfo = new AchievementInfo(achievementDefinitions[i]);
                FightingService.Instance.PlayerInfo.Achievements.Add(achievementInfo);
            }

        }

        /// <summary>
        /// Ignores messages without achievement updates. Each update is matched by MetadataId, and
        /// unmatched ones log a warning and are skipped. AchievementSendEventCLYDE is called for
        /// each updated entry that is Completed after the update, whatever its earlier state.
        /// AchievementsUpdated is set once, after the loop.
        /// </summary>
        private void OnAugmentedResponse(AuxiliarResponseData data)
        {
            if (data.AchievementsUpdate != null && data.AchievementsUpdate.Count > 0)
            {
                var believerAchievements = FightingService.Instance.PlayerInfo.Achievements;

                for (int i = 0; i < data.AchievementsUpdate.Count; i++)
                {
                    AchievementInfo matchingAchievementInfo = believerAchievements.FirstOrDefault(x => x.AchievementDefinition.Id == data.AchievementsUpdate[i].MetadataId);
                    if (matchingAchievementInfo == null)
                    {
                        D.Warn("Backend achievement not found in metadata. ID: " + data.AchievementsUpdate[i].MetadataId);
                        continue;
                    }
                    matchingAchievementInfo.UpdateAchievement(data.AchievementsUpdate[i]);

                    if (matchingAchievementInfo.Completed)
                    {
                        ClydeEventBuilder.AchievementSendEventCLYDE(matchingAchievementInfo.AchievementDefinition);
                    }
                }

                AchievementsUpdated.Value = true;
            }

        }
	}
}
