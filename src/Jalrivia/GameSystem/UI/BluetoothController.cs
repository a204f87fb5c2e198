/*
 * Controller for the local Bluetooth versus flow. It owns the model and view, polls
 * BluetoothInterface every frame, and moves the view between the top, device list, connection and
 * pre-fight pages. GotoDeviceList registers the invitation, rematch and error callbacks, checks
 * authentication, publishes the display name and starts searching. Incoming invitations open a
 * yes/no dialog, and the answer is passed back to the interface. ShiftBattle shows a waiting
 * dialog and runs IE_LoadBattle, which builds a two-fighter BattleContext, gives it to
 * BindingService and loads the fight scene in Bluetooth game mode.
 */
using Jalrivia.GameSystem.Definitions;
using System.Collections;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using ZalviDor.Common;
using ZalviDor.ElbeTo;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.MVC.Views;
using System;
using System.Collections.Generic;


namespace Jalrivia.GameSystem.UI {
    public class BluetoothController : BaseController {
        /// <summary>
        /// Must be set before IE_LoadBattle runs, since that coroutine reads and resets its HP.
        /// </summary>
        public FighterInfo selectedFighter = null;
        /// <summary>
        /// Becomes the local player's deck in IE_LoadBattle.
        /// </summary>
        public DeckInfo selectedDeck = null;
        /// <summary>
        /// Replaced in IE_LoadBattle by a generated fighter.
        /// </summary>
        public FighterInfo selectedOpponent = null;
        public BattleContext context = null;
        /// <summary>
        /// Set to true once the fight scene has loaded with a BattleCoreMain; nothing in this class
        /// sets it back.
        /// </summary>
        public bool IsBluetoothMode = false;
        public bool IsRematchEndClicked = false;
        /// <summary>
        /// Page shown by the next Activate, after which it is reset to Top.
        /// </summary>
        public BattleContext.BluetoothMode reservedPage = BattleContext.BluetoothMode.Top;

        /// <summary>
        /// Assigned in Awake, so it refers to the most recently woken controller.
        /// </summary>
        public static BluetoothController Instance;

        /// <summary>
        /// Kept out of Unity serialization. It stops a second invitation dialog from stacking and
        /// is cleared in Initialize and when an invitation is declined.
        /// </summary>
        [NonSerialized]
        public bool ShowInvitationWindow;
        public string opponentName = string.Empty;
        /// <summary>
        /// When true, the next IE_LoadBattle clears it and exits without building a battle.
        /// </summary>
        public bool IsLoadBattleSkip;
        
        public BluetoothView View { get; private set; }
        public BluetoothModel Model { get; private set; }
        public ViewManager ViewManager { get; private set; }
        
        #region Monobehaviour Methods

        private void Awake() {
            Instance = this;
            Model = new BluetoothModel();

            View = GetComponent<BluetoothView>();

            ViewManager = Singleton<ViewManager>.Instance;
        }

        /// <summary>
        /// BluetoothInterface is polled every frame while this component is enabled.
        /// </summary>
        private void Update() {
            BluetoothInterface.Update();
        }

        protected override void OnEnable() {
            if (Model.IsDummyUsed && BattleTestMenuRoot.Instance != null) {
                //BattleTestMenuRootはActiveにしないとCoroutine下の動きが出来ないのでSetActiveで隠して行動
                BattleTestMenuRoot.Instance.rootObject.SetActive(true);
            }

            base.OnEnable();
        }

        protected override void OnDestroy () {
            base.OnDestroy();
            // Also removes the back listener here, in case the object is destroyed without passing
            // through Deactivate.
            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
        }

        public override void Initialize () {
            ShowInvitationWindow = false;

            base.Initialize();

            // いずれは大元を初期化する可能性もあるので
            // 動的作成させています。
            View.CreatePanels(this);
          
            // 今は常にフレームを表示しています。
            // 途中から作成する場合はフレームはここに配置したほうがよいです。
            InitializeFrame();
        }
        
        private void InitializeFrame() {
        }

        public override void Activate(bool wasInActive) {
            base.Activate (wasInActive);

            // モードの初期化処理がここで呼ばれます。
            // 各モードのノード設置とかはここで良いかもしれません。
            if (!Model.ModesInitialized) {
                // The ModesInitialized flag on the model keeps later activations from repeating
                // node setup.
                InitializeNodes();
                Model.ModesInitialized = true;
            }
            AudioService.Instance.PlayMusic("menu");

            // Shows the reserved page with second argument 0; the reset that follows makes later
            // activations without a reservation open the top page.
            View.SwitchPage(reservedPage,0);
            // 呼ばれる前にセットされてるはず
            reservedPage = BattleContext.BluetoothMode.Top;

            Singleton<ViewManager>.Instance.ShowPanel("pAccountInfo");
            // Added here and removed in Deactivate and OnDestroy, so back presses are handled only
            // while the panel is active.
            Messenger.AddListener("BackPressedMsg", OnBackPressed);
        }

        public override void Deactivate(bool wasActive)
        {
            base.Deactivate(wasActive);

            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
        }
        
        private void InitializeNodes() {
        }

        #endregion

        #region Device List
        public void OnDeviceSelected(int index) {
            BluetoothInterface.SendInvitationToChild(index);
            // Selecting a device and accepting an invitation both switch to Connection with
            // argument 1, while a new search uses 0.
            View.SwitchPage(BattleContext.BluetoothMode.Connection, 1);
        }
        #endregion
        #region Invitation
        public void OnInvitationReceived(string name) {
            
            // Invitations are ignored outside the connection and device list pages, and while an
            // earlier invitation dialog is open.
            if (View.CurrentMode != BattleContext.BluetoothMode.Connection && 
                View.CurrentMode != BattleContext.BluetoothMode.DeviceList) {
                return;
            }


            if (ShowInvitationWindow)
                return;

            // Set before the dialog opens, so an invitation arriving meanwhile is dropped.
            ShowInvitationWindow = true;

            opponentName = name; 
            DialogModel.ShowGenericYesNoDialog("Invite", "Invite to Fight from " + opponentName, "Fight","Decline", OnInvitationDialogClicked);


        }
        private void OnInvitationDialogClicked(bool accepted)
        {
            // OnInvitationDialogClicked treats true as acceptance; only the decline path clears
            // ShowInvitationWindow.
            if (accepted)
            {
                OnInvitationAcceptClicked();
            }
            else
            {
                ShowInvitationWindow = false;
                OnInvitationDenayClicked();
            }
        }
        public void OnInvitationAcceptClicked() {
            BluetoothInterface.AcceptInvitation();
            View.SwitchPage(BattleContext.BluetoothMode.Connection, 1);
        }
        public void OnInvitationDenayClicked() {
            BluetoothInterface.DenayInvitation();
            // Declining also cleans up the Bluetooth session and returns to the top page.
            BluetoothInterface.Cleanup();
            View.SwitchPage(BattleContext.BluetoothMode.Top, 0);
        }
        #endregion
        #region Message
        public void ShowError(BluetoothInterface.eErrorCode error) {
            // Only a lost peer while on the connection page produces a dialog; other errors and
            // pages are ignored here.
            if (error == BluetoothInterface.eErrorCode.LostPeer && 
                View.CurrentMode == BattleContext.BluetoothMode.Connection) {
                DialogModel.ShowGenericOkDialog(
                "Error",
                "Failed to communicate with the opponent.",
                "OK",
                OnInvitationFailed
                );
            }

        }
        public void ShowBattleError(BluetoothInterface.eErrorCode error) {
            // The error delegate is cleared so ShowError is not called again until GotoDeviceList
            // registers it anew.
            BluetoothInterface.SetDelegate_OnErrorDialogShown(null);
            DialogModel.ShowGenericOkDialog(
                "Error",
                "Communication failed..",
                "OK",
                BluetoothInterface.OnErrorDialogClicked
                );
        }
        private void OnInvitationFailed() {
            // After a lost peer, the session is cleaned up and GotoDeviceList initializes it again
            // and restarts the search.
            BluetoothInterface.Cleanup();
            GotoDeviceList();
        }
        #endregion

        public void GotoDeviceList() {
            // Callbacks are registered before the auth check, so they are in place even when the
            // method returns early.
            BluetoothInterface.Initialize(OnInvitationReceived, OnRematchDialogShown, ShowError);
            BluetoothInterface.SetDelegate_OnErrorDialogShown(ShowError);

            //アカウント状態を確認する
            if (!BluetoothInterface.CheckAuth()) {
                return;
            }

            string userName = Model.GetUserName();
            // An empty name or id falls back to DUMMY, so SetDisplayName receives no empty values.
            if (userName.Length == 0) {
                userName = "DUMMY";
            }
            string userId = Model.GetUserId();
            if (userId.Length == 0) {
                userId = "DUMMY";
            }
            BluetoothInterface.SetDisplayName(userName, userId);

            BluetoothInterface.Search();
            View.SwitchPage(BattleContext.BluetoothMode.Connection, 0);
        }
        #region RematchDialog
        public void OnRematchDialogShown() {
            // Error dialogs are suppressed while the rematch dialog is shown.
            BluetoothInterface.SetDelegate_OnErrorDialogShown(null);
            // waitType is static and is set before ShowDialog so the dialog opens in Rematch mode;
            // ShiftBattle sets Battle the same way.
            BluetoothWaitRematchDialog.waitType = BluetoothWaitRematchDialog.eWaitType.Rematch;
            ViewManager.ShowDialog("Dialogs/BluetoothRematchDialog", (Dialog dialog) => {
                // 表示を有効にする
                dialog.gameObject.SetActive(true);
            });
        }
        #endregion
        
        public void ShiftBattle() {
            //バトル完了イベント通知の通知フラグを初期化する
            if (BCInterfaceUnity.GetInstance() != null) {
                BCInterfaceUnity.GetInstance().resetLoadFlag();
            }

            BluetoothWaitRematchDialog.waitType = BluetoothWaitRematchDialog.eWaitType.Battle;
            ViewManager.ShowDialog("Dialogs/BluetoothWaitRematchDialog", (Dialog dialog) => {
                // 表示を有効にする
                dialog.gameObject.SetActive(true);
            });

             // The load coroutine starts right after the dialog is requested, without waiting for
             // it to appear.
             StartCoroutine(IE_LoadBattle());
        }
        public void LoadComplete()
        {
            if (Model.IsDummyUsed && BattleTestMenuRoot.Instance != null)
            {
                // Hides the test menu root again once loading is done, undoing the activation that
                // OnEnable makes in dummy mode.
                BattleTestMenuRoot.Instance.rootObject.SetActive(false);
            }

            View.Fade(false);

         }

        #region Messages
        public void OnBackPressed() {
            // Back on Top leaves the Bluetooth screen, destroying the parent object in dummy mode
            // or showing the map otherwise. Back is ignored on Prefighter, and every other page
            // returns to Top.
            switch (View.CurrentMode) {
                case BattleContext.BluetoothMode.Top:
                    if (Model.IsDummyUsed) {
                        GameObject.Destroy(transform.parent.gameObject);
                    }
                    else {
                    	ViewManager.ShowPanel("pMap", true);
                    }
                break;
                case BattleContext.BluetoothMode.Prefighter:
                break;
                default:
                View.SwitchPage(BattleContext.BluetoothMode.Top, 0);
                break;
            }
            
        }
        #endregion

        public IEnumerator IE_LoadBattle() {
            //遷移をスキップするフラグがたってたらそのまま返す
            if (IsLoadBattleSkip) {
                // The skip flag is one-shot, so only this call is skipped.
                IsLoadBattleSkip = false;
                yield break;
            }
            else {
                //バトル開始のロードを挟まないと処理がうまくいかない也
                yield return new WaitForSeconds(0.1f);
                // Starts unloading after a 0.1 second wait but does not yield on the unload
                // itself.
                Resources.UnloadUnusedAssets();
            }

            context = new BattleContext();

            Debug.Log("GGG_" + selectedFighter.FighterHPCurrent);
            // The local fighter always enters the battle at full HP.
            selectedFighter.FighterHPCurrent = selectedFighter.FighterHPMax;

            //デバッグ用：両者固定
            selectedOpponent = BattleCoreMain.GenerateFighterInfo(204, 403, 1, 0, "User");

            context.Fighters.Add (new FighterContext {
                Fighter = selectedFighter, 
            });
            context.Fighters.Add (new FighterContext {
                Fighter = selectedOpponent
            });

            // Each fighter points to the other as its opponent. Index 0 is the local player, and
            // the code depends on exactly two entries.
            context.Fighters[0].Opponent = context.Fighters[1];
            context.Fighters[1].Opponent = context.Fighters[0];

            if(Model.IsDummyUsed)
            {
                // Integer Range excludes its maximum, so this picks 1, 2 or 3, one for each stage
                // case below.
                int StageNumber = UnityEngine.Random.Range(1, 4);
                switch (StageNumber)
                {
                    case 1:
                        context.StageName = "s002";
                        break;
                    case 2:
                        context.StageName = "s004";
                        break;
                    case 3:
                        context.StageName = "s005";
                        break;
                }

            }else{
                // Integer Range(1, 9) gives 1 to 8, padded to three digits; for example, 7 becomes
                // s007.
                context.StageName = "s" + UnityEngine.Random.Range(1, 9).ToString("D3");
            }

            context.BattleDuration = 99.0f;
            // Results of this local match are marked not to be published to the backend.
            context.PublishResultsToBackend = false;

            // BindingService holds this same context object, so the fighter setup below changes
            // what it sees.
            BindingService.Instance.Context = context;

            // FighterIndex matches list position; the local player's deck is the one picked on
            // the deck page, the opponent's its fighter's ActiveDeck.
            for (int i = 0; i < context.Fighters.Count; i++) {
                context.Fighters[i].FighterIndex = i;
                context.Fighters[i].Deck = i == 0 ? selectedDeck : context.Fighters[i].Fighter.ActiveDeck;
                context.Fighters[i].Initialize ();
            }

            //ユーザー名の設定を行う
            context.Fighters[0].DisplayName = Model.GetUserName();

            AudioService.Instance.PlaySystemSE ("start_chap");

            // Runs after the fight scene loads. Bluetooth mode is set only if BattleCoreMain is
            // available, while the other panels are hidden in either case.
            BindingService.Instance.LoadFightScene (false, false, () => {
                BattleCoreMain main = BindingService.Instance.BattleCoreMain;
                if (main != null) {
                    main.SetGameMode(ZalviDor.BattleCore.GameMode.MODE_Bluetooth);
                    IsBluetoothMode = true;
                }

                ViewManager.HideAllPanelsExcept ("pBluetoothPanel");
            });
        }
    }
}
