// Stand-in for the game's backend service: the cloud-script functions' part that concerns a player's friends.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>The players suggested to this one (a dojo challenge's opponent), listed first among the suggestions.</summary>
        private static JArray Suggested(Account me)
        {
            if (!(me.Script["suggestedFriends"] is JArray)) me.Script["suggestedFriends"] = new JArray();
            return (JArray)me.Script["suggestedFriends"];
        }

        /// <summary>{friendId}: another player joins the suggestions; only the friends list's add makes a friend.</summary>
        private static JToken AddSuggestedFriend(Account me, JToken p)
        {
            string id = (string)p["friendId"];
            if (id == me.PlayFabId || !PlayFabServer.State.Accounts.ContainsKey(id)) throw new ServerException(PlayFabErrorCode.AccountNotFound, "Player not found: " + id);
            if (!Suggested(me).Any(s => (string)s == id)) Suggested(me).Add(id);
            return new JObject();
        }

        /// <summary>
        /// When each friend's fighter may be borrowed again (Unix ms): a borrowed fighter that has
        /// fought rests for the title data's FriendCooldownMinutes.
        /// </summary>
        private static JObject Cooldowns(Account me) { return Section(me, "friendCooldowns", "{}"); }

        /// <summary>
        /// The fighter a fight was fought with: one of the player's characters, or the fighter the
        /// player borrowed from one of its friends. A borrowed fighter is answered from a copy of
        /// its sheet: its owner keeps its own fighter's health, and its cooldown starts.
        /// </summary>
        private static Character AttackerCharacter(Account me, string characterId)
        {
            var own = me.Characters.FirstOrDefault(c => c.CharacterId == characterId);
            if (own != null) return own;
            var owner = Friends(me).Select(f => (string)f).Where(PlayFabServer.State.Accounts.ContainsKey).Select(id => PlayFabServer.State.Accounts[id])
                .FirstOrDefault(a => a.Characters.Any(c => c.CharacterId == characterId));
            if (owner == null) throw new ServerException(PlayFabErrorCode.InvalidParams, "Character not found: " + characterId);
            Cooldowns(me)[owner.PlayFabId] = (long)PlayFabServer.NowMs() + 60000L * ((long?)PlayFabServer.TitleData["FriendCooldownMinutes"] ?? 0);
            var borrowed = owner.Characters.First(c => c.CharacterId == characterId);
            return new Character { CharacterId = borrowed.CharacterId, CharacterName = borrowed.CharacterName, CharacterType = borrowed.CharacterType, Info = (JObject)borrowed.Info.DeepClone() };
        }
    }
}
