using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    /// <summary>
    /// Defines an asset bundle configuration: an id and the bucket
    /// that the files live in.
    /// </summary>
    public class AssetBundleConfigDefinition
    {
        public int Id
        {
            get;
            private set;
        }

        public string Bucket
        {
            get;
            private set;
        }

        /// <summary>
        /// Both values come only from the row; nothing else in this class sets them after
        /// construction.
        /// </summary>
        public AssetBundleConfigDefinition(AssetBundleConfig_DAL dal)
        {
            this.Id = dal._id;
            this.Bucket = dal.bucket;
        }
    }
}
