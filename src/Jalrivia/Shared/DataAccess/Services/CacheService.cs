using System.IO;
using UnityEngine;

namespace Jalrivia.Shared.DataAccess.Services
{
    /// <summary>
    /// The data tables by name: the copy fetched from the server and kept under
    /// persistentDataPath/Metadata with its version (not in the local-only mode), else the data
    /// file that ships with the game (Resources/Data/NAME). Null when there is neither.
    /// </summary>
    public class CacheService
    {
        private readonly bool localOnly;

        public CacheService(bool localOnly)
        {
            this.localOnly = localOnly;
        }

        private static string PathOf(string name)
        {
            return Path.Combine(Application.persistentDataPath, "Metadata", name);
        }

        public bool IsCurrent(string name, string version)
        {
            string versionFile = PathOf(name) + ".version";
            return File.Exists(versionFile) && File.ReadAllText(versionFile) == version;
        }

        public void Save(string name, string version, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
            File.WriteAllText(PathOf(name), text);
            File.WriteAllText(PathOf(name) + ".version", version);
        }

        public string Load(string name)
        {
            if (!localOnly && File.Exists(PathOf(name)))
            {
                return File.ReadAllText(PathOf(name));
            }
            TextAsset asset = Resources.Load<TextAsset>("Data/" + name);
            return asset != null ? asset.text : null;
        }
    }
}
