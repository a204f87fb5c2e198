/*
 * Drives the battle view. Awake makes the model and finds the BattleUIView on the same object, and
 * Initialize hands the model to the view so it builds its parts. Later calls show or hide those
 * parts by enum index. While active it listens for back-press messages and opens the pause menu
 * unless the battle is a tutorial. Card use is split between the HButton, signalled by index 99,
 * and the player's deck.
 */
using UnityEngine;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
	public class BattleUIController : BaseController
	{
        public BattleUIController()
        {
         
        }
		#region Properties

	    public BattleUIView View { get; private set; }
		public BattleUIModel Model { get; private set; }
		#endregion
		#region Private Methods

		private void Awake()
		{
			Model = new BattleUIModel();
            View = GetComponent<BattleUIView>();
		}
        protected override void OnDestroy()
        {
            base.OnDestroy();
           
        }

        #endregion

        #region BaseController Methods

        public override void Initialize()
		{
			base.Initialize();
			View.Initialize(Model);
		}

		/// <summary>
		/// Hides every part when coming from inactive, then subscribes to back presses. Deactivate
		/// removes that same listener, so the two must stay paired.
		/// </summary>
		public override void Activate(bool wasInActive)
		{
			base.Activate(wasInActive);
            if (wasInActive)
            {
                DisableAll();
            }
			Messenger.AddListener("BackPressedMsg", OnBackPressed);
		}

		public override void Deactivate(bool wasActive)
		{
			base.Deactivate(wasActive);
            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
		}

		#endregion

		#region Custom Methods
        /// <summary>
        /// Indexes Components by the enum value, so Initialize must have run first.
        /// </summary>
        public void EnableComponent(BattleUIView.BattleUIComponent componentType, bool enable)
        {
            View.Components[(int)componentType].SetActiveSafe(enable);
        }
        public void DisableAll()
        {
            for (int i = 0; i < (int)BattleUIView.BattleUIComponent.NumComponents; i++)
            {
                // Skips slots that were never filled.
                if (View.Components[i] != null)
                {
                    View.Components[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        /// <summary>
        /// Feeds the deck with the first fighter's deck; a null context clears it.
        /// </summary>
        public void InitializeComponents(BattleContext context)
        {
            if (context != null)
            {
                
                View.WazaCardDeck.OutGameDeck = context.Fighters[0].Deck;
            }
            else
            {
                
                View.WazaCardDeck.OutGameDeck = null;
            }
           
        }
        /// <summary>
        /// Index 99 is the HButton: it goes to UI_Battle, which plays the button's use effect.
        /// Every other index places that card from the deck.
        /// </summary>
        public void UseCard(int index)
        {
            if (index == 99)
            {
                View.Battle.UseCard(index);
            }
            else
            {
                if (View.WazaCardDeck != null)
                {
                    View.WazaCardDeck.PutCard(index);
                }
            }
            
        }

		public void OpenPauseMenu()
		{
			// Gets UI_Battle from the Battle slot and opens the menu only when its pause menu
			// object is not already active.
			var pauseMenu =	View.Components[(int)BattleUIView.BattleUIComponent.Battle].GetComponent<UI_Battle>();
		
			if (!pauseMenu.PauseMenu.gameObject.activeSelf)
			{
				pauseMenu.OpenPauseMenu();
			}
		}

		/// <summary>
		/// Opens the pause menu when there is no binding service or no context; in a tutorial
		/// battle a back press does nothing.
		/// </summary>
		private void OnBackPressed()
		{
			if (!BindingService.HasInstance)
			{
				OpenPauseMenu();
			}
			else
			{
				BindingService service = BindingService.Instance;
				if (service.Context == null)
				{
					OpenPauseMenu();
				}
				else
				{
					BattleContext context = service.Context;

					if (context.BattleType == BattleContext.FightType.Tutorial)
					{
						return;
					}

					OpenPauseMenu();
				}
			}

		}
		#endregion
	}
}
