using UnityEngine;
using System.Collections.Generic;

using Jalrivia.Model;

using Jalrivia.Shared.Definitions;


namespace Jalrivia.GameSystem.Model
{
    // Model for the network info controller
    public class NetworkInfoModel : BaseModel
    {
        // Fields to store requests that we don't want to effect the ui
        public HashSet<string> NonblockableRequests { get; set; }

        /// <summary>
        /// Counts of started requests that have not ended yet. The controller clamps both at zero.
        /// </summary>
        public int NumActiveRequests { get; set; }
        public int NumNonblockableRequests { get; set; }
    }
}
