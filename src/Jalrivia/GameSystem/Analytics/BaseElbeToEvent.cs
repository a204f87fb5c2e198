/*
 * Base payload for analytics events: public fields become JSON keys when serialized,
 * PopulateBaseEventData fills the shared account fields, and subclasses override GetEventName and
 * set priority in their constructors.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Metadata;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Jalrivia.GameSystem.Analytics
{
    public class BaseElbeToEvent
    {
        public int account_level;
        public string fb_id;
        public string metadata_version;
        public int total_account_value;
        public int total_cards_unlocked;
        public int total_characters_unlocked;
        /// <summary>
        /// Kept out of the JSON; it is read separately as the priority passed along with the event.
        /// </summary>
        [JsonIgnore] public int priority;


        private GameModel GM;


        public BaseElbeToEvent()
        {
        }


        public void PopulateBaseEventData()
        {
            account_level           = UserAccountService.Instance.Level.Value;
            // Takes the second-to-last '/' segment, e.g. "a/v7/" splits to a, v7, empty and yields
            // v7; with no '/' in the URL, First throws.
            metadata_version        = ServiceLocator.Get<IMetadata>().MetadataBaseURL.Split('/').Reverse().Skip(1).Take(1).First();
            total_characters_unlocked = FightingService.Instance.PlayerInfo.Fighters.Count;

            IAnalyticsInfo AnInfo   = ServiceLocator.Get<IAnalyticsInfo>();
            total_cards_unlocked    = AnInfo.TotalCardsUnlocked;
            fb_id                   = AnInfo.FacebookId;
            total_account_value     = 0;
        }


        public virtual string GetEventName()
        {
            throw new Exception("Subclass Must Implement");
        }
    }
}
