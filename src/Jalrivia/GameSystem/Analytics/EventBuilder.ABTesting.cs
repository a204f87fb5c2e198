/*
 * Sends an A/B test analytics event only when the group in the metadata differs from the last
 * group sent and is not the tainted marker. The last sent group is stored in a persisted value, so
 * a repeat call with the same group sends nothing.
 */
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Client;
using Jalrivia.Shared.GameAPIService;

namespace Jalrivia.GameSystem.Analytics
{
    public class ABTestEventBuilder
    {
        private static PersistentValue<string> sentGroup = new PersistentValue<string>("ABTestGroup", "_unassigned");
        private const string TAINTED = "_tainted";

        public static void ABTestEventCLYDE(IMetadata metadata)
        {

            var testGroup = metadata.TestGroup;
            if (testGroup != TAINTED && sentGroup.Value != testGroup)
            {
                var clyde = ClientSideAnalytics.Instance;
                clyde.CreateEvent(new Event_AB_Test { test_id = string.Empty, test_name = metadata.TestName, group_id = 0, group_name = testGroup });

                // This is saved only after CreateEvent, so a group that was never sent keeps being
                // compared against the previous one.
                sentGroup.Value = testGroup;
            }
        }


    }
}
