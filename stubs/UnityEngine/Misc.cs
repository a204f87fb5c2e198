// Stand-in for the Unity engine: Caching, Social (never signed in), JsonUtility (through Newtonsoft), AudioListener.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Caching
    {
        public static bool ready => true;
        /// <summary>
        /// Always returns true and deletes nothing, whereas Unity's CleanCache returns false while
        /// cached content is in use.
        /// </summary>
        public static bool CleanCache() => true;
    }

    namespace SocialPlatforms
    {
        public partial interface ILocalUser
        {
            bool authenticated { get; }
            void Authenticate(Action<bool> callback);
        }
    }

    public static partial class Social
    {
        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }
        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void ShowAchievementsUI() { }
    }

    // The engine's JSON utility works on serialized fields: public ones and [SerializeField] ones.
    public static partial class JsonUtility
    {
        sealed class FieldResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override System.Collections.Generic.List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
                => new System.Collections.Generic.List<System.Reflection.MemberInfo>(SerializedData.Fields(objectType));
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_settings);
    }

    public sealed partial class AudioListener : Behaviour
    {
    }
}

namespace AOT
{
    // Marks a method the native side calls back (no ahead-of-time compiler here).
    [AttributeUsage(AttributeTargets.Method)]
    public partial class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
