using UnityEngine;

namespace Jalrivia.GameSystem
{
	/// <summary>
	/// Defining the *** Layer Value Field *** the only real correct place for reflecting which layer should and will always be mapped to what
	/// </summary>
	public class LayerConstants
	{
        public enum Layers
        {
#pragma warning disable CS1591
            // These have specific mappings to layers, those can be found in the Project Settings in the Tags and Layers section
            Effect = 8,
            /// <summary>
            /// Layer indices must stay within 0 to 31, since the mask below is a 32-bit int.
            /// </summary>
            BG = 9,
            Character = 10,

            ThreeDUI = 31,
#pragma warning restore CS1591
        }

        /// <summary>
        /// Generates the proper layer mask from our custom ENUM
        /// NOTE: Since the + mergeing is done from right to left, our Enums will be defined from left to right even though layers are mapped right to left
        /// </summary>
        static public int GetMaskForLayer(Layers layer)
        {
            // For example, Character 10 gives 1024. ThreeDUI 31 sets the sign bit and gives
            // int.MinValue, a negative mask.
            return 1 << (int)layer;
        }


    }
}
