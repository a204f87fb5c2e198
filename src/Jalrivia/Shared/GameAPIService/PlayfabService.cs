/*
 * Sets up the PlayFab-backed game services and signs the player in. Initialize checks the
 * configuration and sets the title id. It adds rate limiting and request logging, then builds the
 * player, wallet, cloud script, storage, metadata, receipt and in-app purchase services and
 * registers each in the ServiceLocator. Login uses the Facebook token when one is given and
 * otherwise, or after a Facebook failure, a persistent device id. After login, PostLogin loads
 * player metadata, creates the store and inventory, marks the service online and reports true once
 * through the stored init callback.
 */
using UnityEngine;
using System;

using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.EventSystem;

using Jalrivia.Shared.GameAPIService;

using Jalrivia.Shared.GameAPIService.WalletAPI;
using Jalrivia.Shared.GameAPIService.ReceiptAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem;

namespace Jalrivia.Shared.GameAPIService
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// Playfab implementation of gameapi service.
	/// </summary>
	//-----------------------------------------------------------------------
	 public class PlayfabService : BaseMonoBehaviour, IGameAPIService
	{
		/// <summary>
		/// Caller's completion callback, held from Initialize until PostLogin reports; it is
		/// cleared before being invoked, so one Initialize yields at most one report.
		/// </summary>
		private System.Action<bool>	initCallback;
		/// <summary>
		/// Set true only in PostLogin's success path, and reset to false at the start of every
		/// Initialize.
		/// </summary>
		private bool            	initializationComplete = false;
		/// <summary>
		/// Device id kept in persistent storage so later sessions log in with the same custom id.
		/// </summary>
		private PersistentValue<string> UniqueDeviceId = new PersistentValue<string>(Priority.Critical, "UniqueDeviceId");
		
		/// <summary>
		/// Online means login and all post-login setup have finished, not merely that a connection
		/// exists.
		/// </summary>
		public bool IsOnline()
		{
			return initializationComplete;
		}

		//------------------------------------------------------------------------
		public void Initialize(GameAPIConfiguration configuration, string facebookAccessToken, Action<bool> initCallback)
		{
			initializationComplete = false;
			// The cast throws InvalidCastException if the caller passes another
			// GameAPIConfiguration subtype.
			PlayfabService.PlayfabAPIConfiguration pConfig = (PlayfabAPIConfiguration)configuration;
			// Only a non-blank TitleId passes; otherwise nothing is created and the callback gets
			// false at once.
			if (pConfig.Validate())
			{
				D.Log(String.Format("Playfab Title Id {0} Cloudscript Revision {1}", pConfig.TitleId, pConfig.CloudScriptVersion));
				// The title id goes into the global PlayFab settings before any service is created
				// or any request is sent.
				SetPlayfabConfiguration(pConfig.TitleId);
				SetupRateLimiting();
				SetupDebugNotifications();
				
				// create the player api
				var player = CreateIPlayer(pConfig.TitleId);
				
				// create the wallet api
				CreateIWallet();
				
				// create the cloud api
				var cloudScriptService = CreateIRemoteCode(pConfig.CloudScriptVersion, 	pConfig.AugmentedDispatcher);
				
				// create the storage api
				CreateIRemoteStorage();
				
				// -- here is the start of the sequence
				// -- call metadata service
				// -- on its callback we will initialiaze everything else
				IMetadata meta = PrepareForInitialization(pConfig.MetadataEnvironment, pConfig.AppVersion, cloudScriptService );
				// These are registered here so they can be looked up; this method does not
				// initialize them.
				CreateIReceipt();
				CreateIIAPStore();
				
				// Stored before authentication starts, because PostLogin runs from the auth
				// callback and reads it there.
				this.initCallback = initCallback;
				
				// A null token means device-id login only.
				if(facebookAccessToken == null) {
					AuthenticateCustomId(player, meta, pConfig, cloudScriptService);
				} else {
					player.AuthenticateWithFacebook(facebookAccessToken, (bool isNewPlayer) => {
						PostLogin(meta, pConfig, player, cloudScriptService);
					}, (GameApiError error) => {
						// A failed Facebook login is not reported to the caller; it falls back to
						// the device-id login instead.
						AuthenticateCustomId(player, meta, pConfig, cloudScriptService);
					}, (GameApiError error, Action retryCallback) => {
						// Hands the retry action to the dialog and returns true.
						DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
						return true;
					});
				}
			} 
			else
			{
				initCallback(false);
			}
		}
		
		/// <summary>
		/// Device-id login; a failure here shows a fatal error dialog and the init callback is
		/// never invoked.
		/// </summary>
		private void AuthenticateCustomId(IPlayer player, IMetadata meta, PlayfabService.PlayfabAPIConfiguration pConfig, IRemoteCode cloudScriptService) {
			string deviceId = DeviceUniqueIdentifier();
			player.AuthenticateCustomId(deviceId, (bool isNewPlayer) => {
				PostLogin(meta, pConfig, player, cloudScriptService);
			}, (GameApiError error) => {
				DialogModel.ShowFatalErrorClientDialog();
			}, (GameApiError error, Action retryCallback) => {
				DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
				return true;
			});
		}

		//------------------------------------------------------------------------
		protected override void OnDestroy ()
		{
			// Removes the listeners added by SetupDebugNotifications so the Messenger keeps no
			// handlers for this destroyed object.
			base.OnDestroy ();
			Messenger.RemoveListener<string> (NotificationService.RequestStartString, this.DisplayRequestStart);
			Messenger.RemoveListener<string> (NotificationService.RequestEndString, this.DisplayRequestEnd);
		}

		//------------------------------------------------------------------------
		private void SetupRateLimiting ()
		{
			// The component is added to this service's GameObject and also registered for lookup.
			PlayfabRateLimitedClientAPI ps = gameObject.AddComponent<PlayfabRateLimitedClientAPI>();
			ServiceLocator.Add<PlayfabRateLimitedClientAPI>(ps);
		}      

		//------------------------------------------------------------------------
		private void SetPlayfabConfiguration (string titleId)
		{
			PlayFab.PlayFabSettings.TitleId = titleId;
		}

		//------------------------------------------------------------------------
		private void SetupDebugNotifications ()
		{
			Messenger.AddListener<string> (NotificationService.RequestStartString, this.DisplayRequestStart);
			Messenger.AddListener<string> (NotificationService.RequestEndString, this.DisplayRequestEnd);
		}
		
		//------------------------------------------------------------------------
		private void DisplayRequestStart (string msg)
		{
			// The frame count lets a start entry be matched with its end entry to see how many
			// frames a request took.
			D.Log ("[REQUEST START] " + Time.frameCount + " " + msg);
		}
		
		//------------------------------------------------------------------------
		private void DisplayRequestEnd (string msg)
		{
			D.Log ("[REQUEST END] " + Time.frameCount + " " + msg);
		}

		//------------------------------------------------------------------------
		private IPlayer CreateIPlayer (string titleId)
		{
			var p = new PlayfabPlayer(titleId);
			ServiceLocator.AddRaw<IPlayer>(p);
			return p;
		}
		
		//------------------------------------------------------------------------
		private IWallet CreateIWallet ()
		{
			var w = new PlayfabWallet();
			ServiceLocator.AddRaw<IWallet>(w);
			return w;
		}

		//------------------------------------------------------------------------
		private IRemoteCode CreateIRemoteCode (int cloudscriptVersion, IAugmentedResponseDispatcher dispatcher)
		{
			// The dispatcher receives the auxiliar part of every cloud script reply; see
			// PlayfabCloudScriptCallback.
			var cloudScript = new PlayfabCloudScriptCallback(dispatcher);
			cloudScript.SetCloudScriptVersion(cloudscriptVersion);
			ServiceLocator.AddRaw<IRemoteCode>(cloudScript);
			return cloudScript;
		}

		//------------------------------------------------------------------------
		private IMetadata PrepareForInitialization(string env, string appVersion, IRemoteCode cloudScriptService)
		{
			// One metadata object is registered under three interfaces, so IMetadata, ISegments
			// and IAnalyticsInfo lookups all return the same instance.
			var m = new PlayfabMetadata(env, appVersion, cloudScriptService);
			
			ServiceLocator.AddRaw<IMetadata>(m);
			ServiceLocator.AddRaw<ISegments>(m);
			ServiceLocator.AddRaw<IAnalyticsInfo>(m);
			
			return m;
		}
		
		//------------------------------------------------------------------------
		private IRemoteStorage CreateIRemoteStorage()
		{
			var remoteStorage = new PlayfabPlayerData();
			ServiceLocator.AddRaw<IRemoteStorage>(remoteStorage);
			return remoteStorage;
		}
		
		//------------------------------------------------------------------------
		private IStoreAPI CreateIStore(string catalogVersion, string storeVersion)
		{
            // Called only after login, because the catalog and store versions may come from the
            // player's metadata.
            var store = new PlayfabStore();
            store.Initialize(new PlayfabProductFactory(), catalogVersion, storeVersion);
			
            ServiceLocator.AddRaw<IStoreAPI>(store);
			return store;
		}
		
		//------------------------------------------------------------------------
		private IInAppPurchaseAPI CreateIIAPStore()
		{
			var iAPStore = new IAPStore();
			ServiceLocator.AddRaw<IInAppPurchaseAPI>(iAPStore);
			
			return iAPStore;
		}

		private IReceiptService CreateIReceipt()
		{
			var receiptsService = new ReceiptServicePlayfab();
			ServiceLocator.AddRaw<IReceiptService>(receiptsService);
			
			return receiptsService;
		}
		
		//------------------------------------------------------------------------
		private IInventoryAPI CreateIInventory (IPlayer player, IRemoteCode rc, IInventoryUpdater updater)
		{
			var factory = new PlayfabInventoryItemFactory();
			// Reads ICatalog from the ServiceLocator, so this must run after an ICatalog has been
			// registered; in PostLogin it runs after CreateIStore.
			factory.Initialize(ServiceLocator.Get<ICatalog>());
			var i = new PlayfabInventory();
			i.Initialize(factory, player, rc, updater);
			ServiceLocator.AddRaw<IInventoryAPI>(i);
			return i;
		}
		
		//------------------------------------------------------------------------
		private string DeviceUniqueIdentifier ()
		{
			// The first call copies the system identifier into persistent storage; later calls
			// return the stored value unchanged.
			if (UniqueDeviceId.Value == null)
			{
				UniqueDeviceId.Value = SystemInfo.deviceUniqueIdentifier;
			}
			
			return UniqueDeviceId.Value;
		}
		
		//------------------------------------------------------------------------
		private void PostLogin(IMetadata meta, PlayfabService.PlayfabAPIConfiguration pConfig, IPlayer player, IRemoteCode cloudScriptService)
		{
			// Runs after either login path succeeds; every outcome of InitializeForPlayer arrives
			// through the three delegates below.
			meta.InitializeForPlayer(()=>
			                       {
				// Metadata wins over configuration: with config catalog "v1" and
				// meta.CatalogVersion "v2" the store uses "v2"; a null or empty metadata value
				// keeps "v1".
				string catalog = pConfig.CatalogVersion;
				
				if(!string.IsNullOrEmpty(meta.CatalogVersion))
				{
					catalog = meta.CatalogVersion;
					D.Log("Using getPlayerInfo catalog : " + catalog);
				}
				
				string store = pConfig.StoreVersion;
				
				if(!string.IsNullOrEmpty(meta.StoreVersion))
				{
					store = meta.StoreVersion;
					D.Log("Using getPlayerInfo store: " + store);
				}
				
				CreateIStore(catalog, store);
				
				// Guard so that a second success delivery neither rebuilds the inventory nor calls
				// back again.
				if (initCallback != null)
				{
					var callback = initCallback;
					// The flag is set before the callback runs, so IsOnline is already true inside
					// it.
					initializationComplete = true;
					initCallback = null;
					CreateIInventory (player, cloudScriptService, pConfig.InventoryUpdater);
					callback(true);
				}
			}, (GameApiError error) =>{
				// Only exception errors show the update dialog. Other failures report false
				// to the caller.
				if(error.IsException) {
					// initCallback is left in place here, so a later success can still report
					// true.
					DialogModel.ShowUpdateClientDialog();
				} else if (initCallback != null) {
					var callback = initCallback;
					initCallback = null;
					callback(false);
				}
			}, (GameApiError error, Action retryCallback) => {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
				return true;
			});			
		}

		//------------------------------------------------------------------------
		public class PlayfabAPIConfiguration : GameAPIConfiguration
		{
			public string TitleId { get; set; }
			/// <summary>
			/// A positive value pins that cloud script revision; zero or a negative value selects
			/// the live revision.
			/// </summary>
			public int CloudScriptVersion { get; set; }
			public string MetadataEnvironment { get; set; }
			public string AppVersion { get; set; }

			/// <summary>
			/// Fallback only: PostLogin uses this when the player's metadata has no catalog
			/// version.
			/// </summary>
			[Obsolete("Will remove when we fully migrate to getPlayerInfo system")]
			public string CatalogVersion { get; set; }

			[Obsolete("Will remove when we fully migrate to getPlayerInfo system")]
			public string StoreVersion { get; set; }

			public string FeaturedStoreVersion { get; set; }
			public string HardCurrencyCode { get; set; }
			public string SoftCurrencyCode { get; set; }
			public string XPCurrencyCode { get; set; }
			public IAugmentedResponseDispatcher AugmentedDispatcher { get; set; }
			public IInventoryUpdater InventoryUpdater { get; set; }

			/// <summary>
			/// Only TitleId is checked; every other property may be null or zero.
			/// </summary>
			public override bool Validate()
			{
				if (TitleId != null && TitleId.Trim().Length > 0)
				{
					return true;
				}
				return false;
			}
		}
	}
}
