/*
 * Brings the asset bundle service up in two phases: first from locally available bundles, then
 * from a remote base URL, loading every bundle the service lists at the end of each phase. Prime
 * and Patch nest their continuations in callbacks, so Patch begins only after priming either
 * finishes or is skipped. The caller's onSuccess fires only once patching has loaded its bundles.
 * Any failure goes to onFail, and the per-bundle progress callbacks are handed to the service's
 * initialize calls.
 */
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared;
using Jalrivia.Shared.AssetBundleAPI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService;
using ZalviDor.Common.Data;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalrivia.GameSystem
{
    internal static class AssetBundleHandler
    {
        /// <summary>
        /// Steps:
        /// 1. Initiate with local bundles
        /// 2. Initiate with server bundles
        /// </summary>
        public static void Initialize(GameObject gameController, string assetBundleBaseURL, Action onSuccess, Action<string> onFail, Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
        {
            // GetOrAddComponent returns the component already on the controller when there is one,
            // so a second Initialize sees an initialized service and takes the error branch
            // instead of starting again.
            AssetBundleService assetBundle = gameController.GetOrAddComponent<AssetBundleService>();

            D.Log("[AssetBundle] UnityWebRequest DISABLED");

            if(!assetBundle.IsInitialized())
            { 
                ServiceLocator.Add(assetBundle);

                // Both the success and the skip continuation run Patch, so remote patching happens
                // whether or not local priming took place.
                Prime(assetBundle,
                        () => // On local manifest load success
                            { 
                                D.Log("[AssetBundle] Priming Complete");

                                Patch(assetBundle, assetBundleBaseURL, onSuccess, onFail, onBundleLoad, onBundleComplete);
                            }, 
                        () => // On skip
                            {
                                D.Log("[AssetBundle] Priming Skipped");

                                Patch(assetBundle, assetBundleBaseURL, onSuccess, onFail, onBundleLoad, onBundleComplete);
                            }, 
                        onFail, onBundleLoad, onBundleComplete);
            }
            else
            {
                D.Error("Attempt was made to initialize AssetBundleService twice!");
            }
        }

        /// <summary>
        /// InitializeLocal takes the success continuation first and the skip continuation second.
        /// On success every listed bundle is loaded under the "AssetBundle_Priming" benchmark
        /// before onSuccess runs, while onSkip is handed through untouched.
        /// </summary>
        private static void Prime(AssetBundleService assetBundle, Action onSuccess, Action onSkip, Action<string> onFail, Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
        {
            D.Log("[AssetBundle] Initialize priming");

            assetBundle.InitializeLocal(()=> // On success
                {
                    D.Log("[AssetBundle] Priming");

                    Benchmark.Benchmarker.Begin("AssetBundle_Priming");

                    LoadAllBundles(() => // Success
                        {
                            D.Log("[AssetBundle] Priming done");

                            Benchmark.Benchmarker.End("AssetBundle_Priming");

                            onSuccess.Invoke();
                        },
                        onFail);
                }, 
                onSkip, onFail, onBundleLoad, onBundleComplete);
        }

        /// <summary>
        /// Same pattern as Prime, against the remote base URL and with no skip path:
        /// InitializeRemote either succeeds into a full load or reports through onFail.
        /// </summary>
        private static void Patch(AssetBundleService assetBundle, string assetBundleBaseUrl, Action onSuccess, Action<string> onFail, Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
        {
            D.Log("[AssetBundle] Initialize patching");

            assetBundle.InitializeRemote(assetBundleBaseUrl,()=> // On success
                {
                    D.Log("[AssetBundle] Downloading");

                    Benchmark.Benchmarker.Begin("AssetBundle_Patching");

                    LoadAllBundles(() => // Success
                        {
                            D.Log("[AssetBundle] Downloading done");
                            Benchmark.Benchmarker.End("AssetBundle_Patching");

                            onSuccess.Invoke();
                        },
                        onFail);
                }, 
                onFail, onBundleLoad, onBundleComplete);
        }

        private static void LoadSectionBundles(string sectionName, Action onSuccess, Action<string> onFail)
        {
            // Looks up the named section's bundle list in GameDataStore and loads just those
            // bundles, unlike LoadAllBundles.
            AssetBundleSectionsDefinition definition = GameDataStore.Instance.AssetBundleSectionsMap[sectionName];

            AssetBundleService.Instance.LoadBundles(definition.Bundles,
                                                    ()=> // On success
                                                    {
                                                        onSuccess.Invoke();
                                                    },
                                                    onFail);
        }

        public static void LoadAllBundles(Action onSuccess, Action<string> onFail)
        {
            // The name list is read when this runs, that is after the preceding InitializeLocal or
            // InitializeRemote has succeeded. It comes from AssetBundleService.Instance rather
            // than from the instance passed to Prime or Patch.
            List<string> bundleNames = AssetBundleService.Instance.GetAllBundleNames();

            AssetBundleService.Instance.LoadBundles(bundleNames, ()=> // On Success
                                                    {
                                                        onSuccess.Invoke();
                                                    },
                                                    onFail);
        }
    }
}
