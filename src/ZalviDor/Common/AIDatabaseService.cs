/*
 * Gathers every AI action, command and management definition held by the game data store,
 * serializes each set to JSON and hands the three strings to the battle core's CPU AI builder; the
 * service instance itself is resolved lazily through the service locator.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace ZalviDor.Common
{
    /// <summary>
    /// Service that builds the CPU AI databases.
    /// </summary>
    public class AIDatabaseService : BaseMonoBehaviour
    {
        private static AIDatabaseService instance;

        public static AIDatabaseService Instance
        {
            get
            {
                if (instance == null)
                {
                    // Cached after the first non-null lookup so later reads skip the locator.
                    instance = ServiceLocator.Get<AIDatabaseService>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Build the AI databses and send them to Battle Core.
        /// </summary>
        public void BuildDatabases()
        {
            var gds = GameDataStore.Instance;
            // Only the map values are taken, so the map keys are not part of the JSON that is sent
            // on.
            List<AIActionDBDefinition> aiActions = gds.AIActionDBMap.Values.ToList();
            List<AICommandDBDefinition> aiCommands = gds.AICommandDBMap.Values.ToList();
            List<AIManagementDBDefinition> aiManagement = gds.AIManagementDBMap.Values.ToList();


            ZalviDor.BattleCore.CpuAIInterface.BuildDB(JsonConvert.SerializeObject(aiActions), JsonConvert.SerializeObject(aiCommands), JsonConvert.SerializeObject(aiManagement));
        }
    }
}
