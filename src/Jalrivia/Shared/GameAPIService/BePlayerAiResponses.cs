using Newtonsoft.Json;

namespace Jalrivia.Shared.GameAPIService
{
    /// <summary>
    /// The "response" of /client/player_ai/download: the stored clone, compressed.
    /// </summary>
    public class BePlayerAiResponse
    {
        [JsonProperty("fighter_ai")]
        public string FighterAI { get; private set; }
    }

    /// <summary>
    /// The "response" of /client/player_ai/upload, which carries nothing the game reads.
    /// </summary>
    public class BePlayerAiUploadResponse
    {
    }
}
