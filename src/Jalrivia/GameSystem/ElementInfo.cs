namespace Jalrivia.GameSystem {
    using UnityEngine;


    /// <summary>
    /// Element information.
    /// </summary>
    public class ElementInfo {

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementInfo" /> class.
        /// </summary>
        public ElementInfo() {

        }

    }
}
