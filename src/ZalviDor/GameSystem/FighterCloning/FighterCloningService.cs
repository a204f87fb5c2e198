/*
 * Owns the player's own fighter clones and the bundled ones loaded from Resources, and moves them
 * between memory, secure local storage and the backend. GetCloneForUserFighter looks in
 * UserClones, then in CloneStorage, then in persisted storage, and as a last resort creates and
 * saves a fresh clone. Uploads send one clone at a time. An oversized payload is not sent, and its
 * clone's chains are trimmed instead. Downloads attach a defender's clone to a dojo challenge. The
 * clone dialog is created on first request and refreshed every frame through Update.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Views.Components;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;

namespace ZalviDor.GameSystem.FighterCloning
{
/// <summary>
/// The fighter cloning service is responsible for uploading, downloading cloned AI data,
/// and constructing Clone data structures from cloned data fragments
/// </summary>
public class FighterCloningService : Jalrivia.Shared.Base.BaseMonoBehaviour
{
    /// <summary>
    /// Checks registration with the service locator without fetching the service.
    /// </summary>
    public static bool HasInstance { get { return Jalrivia.Shared.Base.ServiceLocator.Has<FighterCloningService>(); } }
    /// <summary>
    /// Resolves through the service locator on first use and caches the result. The setter replaces
    /// the cached instance.
    /// </summary>
    public static FighterCloningService Instance
    {
        get
        {
            if (instance == null)
                instance = Jalrivia.Shared.Base.ServiceLocator.Get<FighterCloningService> ();
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    public float MaxChainSelectionDelay = 2f;

    public List<FighterClone> UserClones = new List<FighterClone>();

    /// <summary>
    /// Both limits read the game constants on every access, and a missing key makes the dictionary
    /// indexer throw.
    /// </summary>
    public float MaxChainDurationSec
    {
        get { return (int)GameDataStore.Instance.ConstantsFloatMap["MAX_INPUT_CHAIN_DURATION_SECONDS"].Value; }
    }

    public int MaxNumInputChainsPerClone
    {
        get { return (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_INPUT_CHAINS_PER_CLONE"].Value; }
    }

    /// <summary>
    /// Persistent string slots keyed by clone name. Each holds a SerializeCompress envelope or the
    /// default "[]".
    /// </summary>
    public Dictionary<string, Jalrivia.Shared.Storage.PersistentValue<string>> CloneStorage = new Dictionary<string, PersistentValue<string>>();

    private static FighterCloningService instance;

    public Dictionary<string, FighterClone> OtherClones { get; set; }

    public FighterCloneUI CloneUI { get; set; }

    private bool uiBeingCreated;

    /// <summary>
    /// UploadClone compares this against an estimated payload size.
    /// </summary>
    public const int kMaxUploadSizeBytes = 1000000;

    private void Start()
    {
        LoadNonUserClones();
    }

    /// <summary>
    /// Shuts down every user and bundled clone so that their card-play handlers detach.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ShutdownClones();
    }

    private void Update()
    {
        UpdateService();
    }

    /// <summary>
    /// Each TextAsset under Resources/Clones holds a compressed envelope and is keyed by its asset
    /// name. An asset that fails to decode is logged and skipped, and so is one whose name was
    /// already added, because Add throws inside the try.
    /// </summary>
    public void LoadNonUserClones()
    {
        this.OtherClones = new Dictionary<string, FighterClone>();
        var resourceClones = Resources.LoadAll<TextAsset>("Clones");
        for (int i = 0; i < resourceClones.Length; ++i)
        {
            try
            {
                FighterClone clone = FighterClone.DecompressDeserialize(resourceClones[i].text);
                OtherClones.Add(resourceClones[i].name, clone);
            }
            catch (Exception ex)
            {
                D.Log($"Failed to deserialize clone {resourceClones[i].name}, {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Shuts down and forgets every user clone. Then, for each owned fighter, it overwrites the
    /// stored slot with "[]" and drops the cached entry before calling SetupClone. A later read of
    /// "[]" fails deserialization in RetrieveCloneFromPersistent, so GetCloneForUserFighter builds
    /// a fresh clone.
    /// </summary>
    public void DeleteAllUserClones()
    {
        this.ShutdownClones();
        this.UserClones.Clear();
        // assume that our player inventory is always in memory
        if ( FightingService.Instance != null )
        {
            var playerInfo = FightingService.Instance.PlayerInfo;
            for (int i = 0; i < playerInfo.Fighters.Count; i++)
            {
                new Jalrivia.Shared.Storage.PersistentValue<string>(DataStore.Secure, playerInfo.Fighters[i].GetCloneName(), "[]").Value = "[]";
                CloneStorage.Remove(playerInfo.Fighters[i].GetCloneName());
                playerInfo.Fighters[i].SetupClone();
            }
        }
    }

    /// <summary>
    /// Same reset as DeleteAllUserClones, but only for the first fighter whose FighterId matches
    /// the clone.
    /// </summary>
    public void DeleteUserClone(FighterClone clone)
    {
        clone.Shutdown();
        this.UserClones.Remove(clone);
        // assume that our player inventory is always in memory
        if (FightingService.Instance != null)
        {
            var playerInfo = FightingService.Instance.PlayerInfo;

            for (int i = 0; i < playerInfo.Fighters.Count; i++)
            {
                if (clone.FighterId == playerInfo.Fighters[i].FighterId)
                {
                    new Jalrivia.Shared.Storage.PersistentValue<string>(DataStore.Secure, playerInfo.Fighters[i].GetCloneName(), "[]").Value = "[]";
                    CloneStorage.Remove(playerInfo.Fighters[i].GetCloneName());
                    playerInfo.Fighters[i].SetupClone();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clears recorded data in memory only. Storage keeps the last written envelope until
    /// WriteCloneToLocalStorage runs again.
    /// </summary>
    public void RemoveAllChains(FighterClone clone)
    {
        clone.Shutdown();
        clone.Chains.Clear();
        clone.CardIds.Clear();
        clone.Cards.Clear();
    }

    /// <summary>
    /// A new clone takes its chain-length limit from the game constants and is saved at once, which
    /// also creates its CloneStorage slot.
    /// </summary>
    public FighterClone CreateNewClone(FighterInfo fighter)
    {
        string cloneName = fighter.GetCloneName();
        var newClone = new FighterClone
        {
            FighterId = fighter.FighterId,
            Name = cloneName,
            MaxChainLengthSeconds = this.MaxChainDurationSec
        };

        this.UserClones.Add(newClone);

        this.WriteCloneToLocalStorage(cloneName, newClone);

        return newClone;
    }

    public FighterClone GetCloneForUserFighter(FighterInfo fighter)
    {
        for (int i = 0; i < UserClones.Count; i++)
        {
            if (UserClones[i].FighterId == fighter.FighterId)
            {
                return UserClones[i];
            }
        }

        string cloneName = fighter.GetCloneName();
        Jalrivia.Shared.Storage.PersistentValue<string> clones = null;
        FighterClone clone = null;
        // RetrieveCloneFromPersistent adds a CloneStorage entry itself, so it is reached only when
        // the name is absent.
        if (!CloneStorage.TryGetValue(cloneName, out clones))
        {
            // not in memory, try to get it
            clone = this.RetrieveCloneFromPersistent(cloneName);
            if (clone == null)
                clone = CreateNewClone(fighter);
        }
        else
        {
            try
            {
                clone = FighterClone.DecompressDeserialize(clones.Value);
            }
            catch (Exception ex)
            {
                D.Log($"Error deserializing deck clones: {ex.Message}");
                clone = CreateNewClone(fighter);
            }
        }

        // Clones from storage and newly created clones all pass through card resolution and
        // Initialize here. They are then added to UserClones once.
        clone.AssignCardDefinitions();
        clone.Initialize();
        if (!UserClones.Contains(clone))
            UserClones.Add(clone);
        return clone;
    }

    /// <summary>
    /// Creates the slot with the default "[]" on first write, then replaces its value with the
    /// compressed envelope.
    /// </summary>
    public void WriteCloneToLocalStorage ( string cloneName, FighterClone clone )
    {
        Jalrivia.Shared.Storage.PersistentValue<string> persistentClones;
        if (!CloneStorage.TryGetValue(cloneName, out persistentClones))
        {
            persistentClones = new Jalrivia.Shared.Storage.PersistentValue<string>(DataStore.Secure, cloneName, "[]");
            CloneStorage.Add(cloneName, persistentClones);
        }

        persistentClones.Value = clone.SerializeCompress();
    }

    public void PostProcessClone(FighterClone clone)
    {
        clone.ProcessRecordBuffer();
    }

    /// <summary>
    /// Works on a copy, so the upload sequence can remove items without changing UserClones.
    /// </summary>
    public void UploadClones()
    {
        var clonesToUpload = this.UserClones.ToList();
        UploadClones(clonesToUpload);
    }

    /// <summary>
    /// Saves locally before the size check, so the stored copy holds the chains from before any
    /// trimming.
    /// </summary>
    public void UploadClone(FighterClone clone, FighterInfo fighterInfo, Action onSuccess, Action onFail)
    {
        string cloneString = clone.SerializeCompress();
        this.WriteCloneToLocalStorage(fighterInfo.GetCloneName(), clone);

        // Estimates the size by counting two bytes per character of the string.
        int byteSize = cloneString.Length * 2;
        if (byteSize > kMaxUploadSizeBytes)
        {
            // Ratio of allowed to actual size, used as the fraction of chains to keep. E.g.
            // 1,250,000 estimated bytes gives 0.8, so 40 chains become 32. The upload is reported
            // as failed and not sent.
            float pctTooBig = kMaxUploadSizeBytes / (float)byteSize;
            D.Log($"Attempt to upload Clone {clone.Name}, prod Id {fighterInfo.InventoryItem.ProductId} failed, exceeded {kMaxUploadSizeBytes / 1024} kb, actual: {byteSize}, % overage: {pctTooBig:0.00}");
            clone.TrimChainCountToPct(Mathf.Clamp01(pctTooBig));
            onFail();
            return;
        }

        var fighterId = fighterInfo.ProductID;
        Dictionary<string, string> dict = new Dictionary<string, string>
        {
            { "fighter_id", fighterId },
            { "fighter_ai", cloneString },
            { "ai_version", ElbeToApplicationInfoService.Instance.GetAIVersion() }
        };
        var beService = Jalrivia.Shared.Base.ServiceLocator.Get<BeService>();

        // Both outcomes call back without data. onRetry shows a try-again dialog and returns true.
        beService.TypedRequest<BePlayerAiUploadResponse>(BeMethod.POST, $"/client/player_ai/upload", queryParam: null, postData: dict, onSuccess: (TypedBeResponse<BePlayerAiUploadResponse> resp) =>
        {
            D.Log("Upload Success!");
            onSuccess();
        }, onError: (BeResponse errResp) =>
        {
            D.Log("Upload failed!");
            onFail();
        }, onRetry: (Action retry) =>
        {
            DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retry);
            return true;
        });
    }

    /// <summary>
    /// Requires the dojo challenges to be loaded, and skips the request when a clone for the
    /// current defender is already attached. On success the decoded clone is added to
    /// challengeInfo.Clones before onSuccess runs. An empty response, a decode failure or a backend
    /// error is only logged, and onSuccess is not called.
    /// </summary>
    public void GetAIForCurrentChallenge(DojoChallengeInfo challengeInfo, Action<FighterClone> onSuccess)
    {
        var challenges = DojoService.Instance.DojoDataModel.DojoChallenges.Value;
        if (challenges == null)
        {
            D.Error("Attempt to fetch AI for dojo but challenges are not populated yet");
            return;
        }

        var alreadyHere = challengeInfo.GetCloneForFighter(challengeInfo.Defenders[challengeInfo.DefenderIndex]);
        if (alreadyHere != null)
        {
            D.Log($"Clone already retrieved for fight index {challengeInfo.DefenderIndex}");
            return;
        }

        var defender = challengeInfo.Defenders[challengeInfo.DefenderIndex];
        var fighterId = defender.ProductID;
        Dictionary<string, string> dict = new Dictionary<string, string>
        {
            { "fighter_id", fighterId },
            { "opponent_playfab_id", challengeInfo.ChallengeKey },
            { "ai_version", ElbeToApplicationInfoService.Instance.GetAIVersion() }
        };
        var beService = Jalrivia.Shared.Base.ServiceLocator.Get<BeService>();

        beService.TypedRequest<BePlayerAiResponse>(BeMethod.POST, $"/client/player_ai/download", queryParam: null, postData: dict, onSuccess: (TypedBeResponse<BePlayerAiResponse> resp) =>
        {
            if (resp.Content.Response.FighterAI == null || resp.Content.Response.FighterAI.Length == 0)
            {
                D.Log("No AI found");
                return;
            }

            try
            {
                D.Log("Downloaded AI Success!");

                FighterClone clone = FighterClone.DecompressDeserialize(resp.Content.Response.FighterAI);
                challengeInfo.Clones.Add(clone);
                onSuccess(clone);
            }
            catch (Exception ex)
            {
                D.Log($"Failed to deserialize ghost for challenge index {challengeInfo.DefenderIndex}: {ex.Message}");
            }
        }, 
        onError: (BeResponse errResp) =>
        {
            D.Log($"Error fetching AI from backend {errResp.ResponseCode}");
        }, 
        onRetry: (Action retry) =>
        {
            DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retry);
            return true;
        });
    }

    /// <summary>
    /// When no dialog exists, it creates one and hides it as soon as it loads. Calls made while
    /// uiBeingCreated is set do nothing, so only one dialog is requested.
    /// </summary>
    public void ShowUI()
    {
        if (CloneUI == null)
        {
            if (!uiBeingCreated)
            {
                CreateUI(() =>
                {
                    CloneUI.HideUI();
                    CloneUI.gameObject.SetActiveSafe ( false );
                });
            }
        }
        else
        {
            this.CloneUI.gameObject.SetActiveSafe ( true );
        }
    }

    /// <summary>
    /// Captures the clone so the callback can assign it once the dialog finishes loading. An
    /// existing dialog is updated directly.
    /// </summary>
    public void ShowUI(FighterClone clone)
    {
        var cachedClone = clone;
        if (CloneUI == null)
        {
            if (!uiBeingCreated)
            {
                CreateUI(() =>
                {
                    this.CloneUI.Clone = cachedClone;
                    this.CloneUI.gameObject.SetActiveSafe ( true );
                    this.CloneUI.OutGameUI.SetActiveSafe ( true );
                });
            }
        }
        else
        {
            this.CloneUI.Clone = cachedClone;
            this.CloneUI.gameObject.SetActiveSafe ( true );
            this.CloneUI.OutGameUI.SetActiveSafe ( true );
        }
    }

    public void HideUI()
    {
        if (CloneUI != null)
        {
            CloneUI.gameObject.SetActiveSafe ( false );
        }
    }

    /// <summary>
    /// Runs every frame from Update.
    /// </summary>
    public void UpdateService()
    {
        if ( CloneUI != null )
            CloneUI.UpdateUI();
    }

    public static BePlayerAiResponse ParseBEResponseClone(string responseClone)
    {
        return JsonConvert.DeserializeObject<BePlayerAiResponse>(responseClone);
    }

    /// <summary>
    /// Uploads one clone and, after success or failure, continues with the rest, so uploads run one
    /// after another. A clone whose fighter is not in the inventory ends the whole sequence.
    /// </summary>
    private void UploadClones(List<FighterClone> clones)
    {
        if (clones.Count > 0)
        {
            var clone = clones[0];
            clones.Remove(clone);
            var fighterInfo = FightingService.Instance.PlayerInfo.Fighters.FirstOrDefault(f => f.FighterId == clone.FighterId);
            if (fighterInfo == null)
            {
                D.Log($"Couldn't find fighter from inventory: {clone.Name}");
                return;
            }

            this.UploadClone(clone, fighterInfo, () =>
            {
                UploadClones(clones);
            }, () =>
            {
                UploadClones(clones);
            });
        }
    }
	    	
    /// <summary>
    /// Called on destroy and by DeleteAllUserClones, so that no clone keeps its card-play
    /// subscription.
    /// </summary>
    private void ShutdownClones()
	{
		foreach (var clone in this.UserClones)// shutdown all user clone events
		    clone.Shutdown();
		foreach (var clone in this.OtherClones)
	    	clone.Value.Shutdown();
	}

    /// <summary>
    /// Without a ViewManager, nothing is requested and the flag stays clear. Otherwise the flag
    /// stays set until the dialog callback stores its FighterCloneUI and runs onCreated.
    /// </summary>
    private void CreateUI ( Action onCreated )
    {
        if (Singleton<ViewManager>.Instance == null)
            return;
        
        uiBeingCreated = true;
        Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowDialog("Dialogs/CloneUIDialog", ( Jalrivia.Shared.Views.Components.Dialog dialog ) =>
        {
            uiBeingCreated = false;
            CloneUI = dialog.GetComponent<FighterCloneUI>();
            onCreated();
        });
    }

    /// <summary>
    /// Precondition: cloneName is not yet in CloneStorage, since Add throws on a duplicate key. An
    /// unset slot yields "[]", which fails to deserialize, so null is returned and the caller
    /// creates a new clone.
    /// </summary>
    private FighterClone RetrieveCloneFromPersistent ( string cloneName )
    {
        Jalrivia.Shared.Storage.PersistentValue<string> persistentClones;
        persistentClones = new Jalrivia.Shared.Storage.PersistentValue<string>(DataStore.Secure, cloneName, "[]");
        this.CloneStorage.Add(cloneName, persistentClones);

        try
        {
            return FighterClone.DecompressDeserialize(persistentClones.Value);
        }
        catch
        {
            return null;
        }
    }
}
}
