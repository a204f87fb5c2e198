/*
 * Wraps one asset bundle section row: its id and its list of bundle names, both settable only from
 * the constructor.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    /// <summary>
    /// Describes how bundles are associated into groups.
    /// </summary>
    public class AssetBundleSectionsDefinition
    {
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// The private setter stops reassignment, but a List is mutable, so callers can still add
        /// or remove names.
        /// </summary>
        public List<string> Bundles
        {
            get;
            private set;
        }

        public AssetBundleSectionsDefinition(AssetBundleSections_DAL dal)
        {
            this.Id = dal._id;
            this.Bundles = dal.bundles;
        }
    }
}
