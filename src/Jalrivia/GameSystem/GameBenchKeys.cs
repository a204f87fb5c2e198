/*
 * String keys naming timed stages of game loading and of asset bundle priming and patching; each
 * constant's value repeats its own field name exactly.
 */
using Jalrivia.Shared.Diagnostics;

namespace Jalrivia.GameSystem
{
    public class GameBenchKeys
    {
        /// <summary>
        /// The GameLoadController keys cover the root load and its backend, metadata, services,
        /// models, panel and preload sub-stages.
        /// </summary>
        public const string GameLoadController_Root = "GameLoadController_Root";
        public const string GameLoadController_BackendInit = "GameLoadController_BackendInit";
        public const string GameLoadController_MetadataInit = "GameLoadController_MetadataInit";
        public const string GameLoadController_Services = "GameLoadController_Services";
        public const string GameLoadController_Models = "GameLoadController_Models";
        public const string GameLoadController_PreloadPanels = "GameLoadController_PreloadPanels";
        public const string GameLoadController_InitializePanels = "GameLoadController_InitializePanels";
        public const string GameLoadController_PortraitPreload = "GameLoadController_PortraitPreload";
        public const string GameLoadController_UIPreload = "GameLoadController_UIPreload";
        public const string AssetBundle_Priming = "AssetBundle_Priming";
        public const string AssetBundle_Patching = "AssetBundle_Patching";
    }
}
