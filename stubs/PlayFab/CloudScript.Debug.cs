// Stand-in for the game's backend service: the cloud-script functions of the game's debug tools, answered from the service's state.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>
        /// Records every node of every chapter of the title's story data (the map nodes of the
        /// metadata the game loads) as won. On its next sync the game completes each chapter,
        /// which opens the chapters after it and the harder difficulties.
        /// </summary>
        private static JToken UnlockStory(Account me, JToken p)
        {
            var chapters = (JObject)Story(me)["chapters"];
            var nodes = Metadata("MapNodes");
            foreach (var chapter in nodes.GroupBy(n => (string)n["chapterId"]))
            {
                if (!(chapters[chapter.Key] is JObject)) chapters[chapter.Key] = JObject.Parse("{\"numberPlays\":0,\"nodes\":[]}");
                chapters[chapter.Key]["nodes"] = new JArray(chapter.Select(n => (int)n["_id"]));
            }
            return Story(me).DeepClone();
        }
    }
}
