/*
 * Supplies UI sprites from three places. Atlases in Resources are loaded into itemSprites by
 * LoadSpriteDictionaries. The waza atlas in Resources is loaded lazily for card images. Asset
 * bundles are fetched asynchronously for fighter portraits and card move images. Every cache and
 * pending-request table is static, so all instances share them. Asynchronous lookups merge
 * duplicate requests: the first request for an id starts the load and stores its callback, and
 * later requests only add callbacks. When the bundle arrives, all stored callbacks run and the
 * entry is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.AssetBundleAPI;
using Jalrivia.Shared.Base;
using ZalviDor.UI;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

// Provides resources outside of the scope of existing services needed for the UI systems
namespace ZalviDor.Common
{
    public class UIResourceService : BaseMonoBehaviour
    {
        /// <summary>
        /// Callbacks waiting on one in-flight load, keyed by fighter id or card id in the tables
        /// below.
        /// </summary>
        public class ImageRequest
        {
            public List<Action<Sprite>> LoadedCallbacks = new List<Action<Sprite>> ();
        }
        /// <summary>
        /// Returned by GetItemImage when the lookup throws.
        /// </summary>
        static string placeHolderPortrait = "Images/Cards/WIPIcon";
        static string placeHolderWazaName = "Images/Cards/WIPIcon";

        static string fullPortraitBase = "common/portraits";
        static string cardBundleBasePath = "common/waza";
        static string wazaAtlasPath = "Spritesheets/Waza/Waza_Atlas";
        static string actAtlasPath = "Spritesheets/GameModes";

        static string uiBundleName = "bnsv/ui";
        static List<string> uiAtlasList = new List<string>
        {
        };


        static string uiAssetAtlasName01 = "Currency_bundles_01";          // atlas
        static string uiAssetAtlasName02 = "Currency_bundles_02";          // atlas
        static string uiAssetAtlasName03 = "Buttons_N_Icons_01";      // atlas

        static string gameModeAtlasName = "act_bg";                                         // act_bg atlas
        static string liveEventAtlasName = "live_event";                                    // live_event atlas

        /// <summary>
        /// Null until LoadSpriteDictionaries runs.
        /// </summary>
        static Dictionary<string, Sprite> itemSprites;
        static Dictionary<string, Sprite> wazaSprites;

        /// <summary>
        /// Fighter id to pending portrait request; wazaLoadList maps card id to pending waza
        /// request.
        /// </summary>
        static Dictionary<int,ImageRequest> loadList = new Dictionary<int, ImageRequest>();
        static Dictionary<int, ImageRequest> wazaLoadList = new Dictionary<int, ImageRequest>();

        static Dictionary<int, Sprite> largePortraits;			// Full-body portraits, 493x1024
        static Dictionary<string, Sprite> cardImages;

        static Sprite placeHolderWaza;

        static UIResourceService instance;

        /// <summary>
        /// Resolved through ServiceLocator on first access and cached once non-null.
        /// </summary>
        public static UIResourceService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<UIResourceService>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Created on first access, so callers never get null.
        /// </summary>
        public static Dictionary<int, Sprite> FighterLargePortraits
        {
            get
            {
                if (largePortraits == null)
                {
                    largePortraits = new Dictionary<int, Sprite>();
                }
                return largePortraits;
            }
        }

        public void LoadSpriteDictionaries(Action onSuccess)
        {
            // Rebuilt on every call, replacing any earlier dictionary.
            itemSprites = new Dictionary<string, Sprite>();
            List<Sprite> atlasSprites = Resources.LoadAll<Sprite>("Spritesheets/Items/" + uiAssetAtlasName01).ToList();
            atlasSprites.AddRange(Resources.LoadAll<Sprite>("Spritesheets/Items/" + uiAssetAtlasName02));
            atlasSprites.AddRange(Resources.LoadAll<Sprite>("Spritesheets/UI/" + uiAssetAtlasName03));
            atlasSprites.AddRange(Resources.LoadAll<Sprite>("Spritesheets/GameModes/" + gameModeAtlasName));
            atlasSprites.AddRange(Resources.LoadAll<Sprite>("Spritesheets/GameModes/" + liveEventAtlasName));

            // On a name clash the sprite from the earlier atlas in the load order above is kept,
            // and the later one only logs a warning.
            foreach (Sprite sheetSprite in atlasSprites)
            {
                if (!itemSprites.ContainsKey(sheetSprite.name))
                {
                    itemSprites.Add(sheetSprite.name, sheetSprite);
                }
                else
                {
                    D.Warn(string.Format("Duplicate sprite found in atlas: {0}", sheetSprite.name)); 
                }
            }
            
            // Invoked synchronously, because Resources.LoadAll completes before returning.
            onSuccess.Invoke();
        }

        /// <summary>
        /// Calls onLoad at once when the portrait is cached, and otherwise after the bundle loads;
        /// it never calls onLoad when the fighter id is unknown or the load fails.
        /// </summary>
        public void GetFighterFullPortrait(int fighterId, Action<Sprite> onLoad)
        {
            Sprite sprite = null;
            if (FighterLargePortraits.TryGetValue(fighterId, out sprite))
            {
                onLoad.Invoke(sprite);
            }
            else
            {
                ImageRequest loadRequest = null;
                // A load is already in flight, so only the callback is queued.
                if (loadList.TryGetValue(fighterId, out loadRequest))
                {
                    loadRequest.LoadedCallbacks.Add(onLoad);
                }
                else
                {
                    loadRequest = new ImageRequest();
                    loadRequest.LoadedCallbacks.Add(onLoad);
                    // Registered before the load starts, so requests that arrive while the bundle
                    // is loading join this one.
                    loadList.Add(fighterId, loadRequest);
                    Jalrivia.GameSystem.Definitions.FighterDefinition fighterDef = null;
                    if (GameDataStore.Instance.FighterMap.TryGetValue(fighterId, out fighterDef))
                    {
                        IAssetBundleService assetBundleLoader = ServiceLocator.Get<IAssetBundleService>();
                        // The bundle path is fullPortraitBase plus the fighter's InGameId, so
                        // InGameId 12 loads from "common/portraits/12" with FullPortraitName as
                        // the asset name.
                        assetBundleLoader.GetAsset<Sprite>(string.Format("{0}/{1}", fullPortraitBase, fighterDef.InGameId), fighterDef.FullPortraitName, (AssetBundleLoadAssetOperation operation) =>
                        {
                            int fighterIdCallback = fighterId;
                            Sprite newSprite = null;
                            if (operation != null)
                            {
                                newSprite = operation.GetAsset<Sprite>();
                            }
                            if(newSprite != null)
                            {
                                // Cached before the callbacks run, so a callback that asks for the
                                // same fighter again is served from the cache.
                                if (!FighterLargePortraits.ContainsKey(fighterIdCallback))
                                {
                                    FighterLargePortraits.Add(fighterIdCallback, newSprite);
                                }
                                else
                                {
                                    D.Warn("WTF!!!! Why is this in FighterImages " + fighterIdCallback);
                                }

                                ImageRequest loadReq = null;
                                if (loadList.TryGetValue(fighterId, out loadReq))
                                {
                                    for (int i = 0; i < loadReq.LoadedCallbacks.Count; ++i)
                                    {
                                        loadReq.LoadedCallbacks[i](newSprite);
                                    }
                                    loadList.Remove(fighterId);
                                }
                            }
                            else
                            {
                                // On failure no callback runs; removing the entry below lets the
                                // next request retry.
                                D.Warn("Failed to get portrait asset for fighter " + fighterDef.FullPortraitName);
                            }
                            loadList.Remove(fighterId);
                        });
                    }
                    else
                    {
                        // Unknown fighter: the entry is dropped and the callback is never called.
                        loadList.Remove(fighterId);
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous; returns null when the name is not in the waza atlas.
        /// </summary>
        public Sprite GetCardImage(string imageName)
        {
            if (cardImages == null)
            {
                LoadCardImages();
            }
            Sprite image;
            cardImages.TryGetValue(imageName, out image);
            return image;
        }

        private void LoadCardImages()
        {
            Sprite[] images = Resources.LoadAll<Sprite>(wazaAtlasPath);
            cardImages = new Dictionary<string, Sprite>();
            for (int i = 0; i < images.Length; ++i)
            {
                // Dictionary.Add throws if two sprites share a name, unlike the item loader, which
                // skips duplicates.
                cardImages.Add(images[i].name, images[i]);
            }
        }

        /// <summary>
        /// If itemSprites is null or imageName is null, TryGetValue throws and the placeholder is
        /// returned; a name that is simply missing returns null.
        /// </summary>
        public Sprite GetItemImage(string imageName)
        {
            Sprite image = null;
            try
            {
                itemSprites.TryGetValue(imageName, out image);
            }
            catch
            {
                image = Resources.Load<Sprite>(placeHolderPortrait);
            }

            return image;
        }

        /// <summary>
        /// Returns the sprite directly when cached; otherwise returns the placeholder now and calls
        /// onLoad later with the real sprite. The cache is keyed by sprite name, but pending
        /// requests are keyed by card id.
        /// </summary>
        public Sprite GetCardMoveImage(CardDefinition cardDef, Action<Sprite> onLoad)
        {
            string spriteName = cardDef.ImageName;
            if (placeHolderWaza == null) {
                placeHolderWaza = Resources.Load<Sprite>(placeHolderWazaName);
            }
            if (wazaSprites != null && wazaSprites.ContainsKey (spriteName)) {
                return wazaSprites [spriteName];
            } else {
                ImageRequest loadRequest = null;
                if (wazaLoadList.TryGetValue (cardDef.Id, out loadRequest)) {
                    loadRequest.LoadedCallbacks.Add (onLoad);
                    return placeHolderWaza;
                } else {
                    loadRequest = new ImageRequest ();
                    loadRequest.LoadedCallbacks.Add (onLoad);
                    wazaLoadList.Add (cardDef.Id, loadRequest);
                    // A card whose fighter has InGameId 12 loads bundle "common/waza/12" and atlas
                    // "12_a"; for an unknown fighter baseName is null, giving "common/waza/" and
                    // "_a".
                    string baseName = GetAssetBundleNameFromCardDefinition (cardDef);
                    string bundleName = string.Format ("{0}/{1}", cardBundleBasePath, baseName);
                    string atlasName = string.Format ("{0}_a", baseName);
                    LoadWazaSprites (bundleName, atlasName, () => {
                        // Callbacks run only if the sprite was found. Otherwise the pending entry
                        // is removed, so the next request for this card loads again.
                        if (wazaSprites != null && wazaSprites.ContainsKey (spriteName)) {
                            ImageRequest loadReq = null;
                            if (wazaLoadList.TryGetValue (cardDef.Id, out loadReq)) {
                                for (int i = 0; i < loadReq.LoadedCallbacks.Count; ++i) {
                                    loadReq.LoadedCallbacks [i] (wazaSprites [spriteName]);
                                }
                                wazaLoadList.Remove (cardDef.Id);
                            }
                        } else {
                            D.Warn (string.Format ("Failed to load waza image {0}", spriteName));
                            wazaLoadList.Remove (cardDef.Id);
                        }
                    });

                    // The placeholder is returned even to the request that started the load.
                    return placeHolderWaza;
                }
            }

        }


        #region HELPER_METHODS



        /// <summary>
        /// Merges every sprite in the atlas into wazaSprites, keeping the first on a name clash.
        /// onComplete runs even when the operation is null, so the caller can always clear its
        /// pending entry.
        /// </summary>
        void LoadWazaSprites(string bundleName, string atlasName, Action onComplete)
        {
            if (wazaSprites == null)
            {
                wazaSprites = new Dictionary<string, Sprite>();
            }
            IAssetBundleService assetBundleLoader = ServiceLocator.Get<IAssetBundleService>();
            assetBundleLoader.GetAssets<Sprite>(bundleName, atlasName, (AssetBundleLoadWithSubAssetsOperation operation) => {
                if (operation != null)
                {
                    Sprite[] wazaSpriteList = operation.GetAssets<Sprite>();
                    if (wazaSpriteList != null)
                    {
                        foreach (Sprite waza in wazaSpriteList)
                        {
                            if (!wazaSprites.ContainsKey(waza.name))
                            {
                                wazaSprites.Add(waza.name, waza);
                            }
                        }
                    }
                }
                onComplete();
            });
        }

        /// <summary>
        /// Returns the fighter's InGameId as text, or null when the card's FighterId is not in
        /// FighterMap.
        /// </summary>
        string GetAssetBundleNameFromCardDefinition(CardDefinition cardDef)
        {
            GameDataStore dataStore = GameDataStore.Instance;
            if (dataStore.FighterMap.ContainsKey(cardDef.FighterId))
            {
                return dataStore.FighterMap[cardDef.FighterId].InGameId.ToString();
            }
            else
            {
                return null;
            }
        }


        #endregion HELPER_METHODS
    }
}
