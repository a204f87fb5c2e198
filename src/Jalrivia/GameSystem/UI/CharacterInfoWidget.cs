/*
 * Displays one fighter in a grid cell: portraits, names, element, rarity decorations, HP bar,
 * owner and cooldown text, deck selector and battle result overlays. Assigning FighterInfo,
 * directly or through Initialize reading GridObject, moves the widget's signal subscriptions from
 * the old fighter to the new one and redraws everything through OnFighterInfoSet. After that, the
 * fighter's signals trigger either a full redraw or an HP-only redraw. Update advances the
 * fighter's current HP and the knockout timer each frame. Every full redraw hides the deck
 * selector and showcase, so they must be shown again afterwards. A null fighter clears the fields
 * and leaves the slot to the add-fighter overlay, or hides the widget if there is none.
 */
#define DEBUG_LEVEL_ERROR

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Utilities;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class CharacterInfoWidget : FillableGridItem
	{
		//Images
		[Header("Images")]
		public Image LargePortrait;
		public Image SmallPortrait;
		public Image Element;
		public Image DisabledOverlay;
		public Image BoostIcon;
		public Image ElementalBackground;
		public Image RarityBackground;
		public Image InfoBoxBackground;
		public Image CornerTopLeft;
		public Image CornerTopRight;
		public Image CornerBottomLeft;
		public Image CornerBottomRight;
		public Image CooldownContainer;
		public Image BorrowCooldownContainer;
		public Image HealthBarIcon;
		public Image LockIcon;

		/// <summary>
		/// When true, OnFullPortraitLoaded shifts the large portrait so that the sprite's pivot,
		/// not its centre, lines up with the anchor captured in Awake.
		/// </summary>
		public bool UsePivotForFullPortrait;
		/// <summary>
		/// Adds the "_mini" suffix to the info box background sprite name in OnFighterInfoSet.
		/// </summary>
		public bool IsMini;

		//Widgets
		[Header("Widgets")]
		public ProgressBar HPBar;
		public CharacterRarityWidget RarityStars;
		public HistogramWidget Histogram;
		public Button ShowAIButton;

		//Strings
		[Header("Strings")]
		public Text PowerRating;
		public Text ActiveDeckName;
        public Text OwnerName;
		public Text CooldownText;
		public Text DisabledTimer;
        public Text Name;
        public Text LongName;
		public Text Level;
		public Text ElementComparison;
		public Text MaxHealthText;
		public Text HealthRegenRateText;
		public DeckSelectorDropdown DeckSelector;
		public DeckSelectorShowcaseView DeckShowcaseView;

		//Members
		private FighterInfo fighterInfo;
		public FighterInfo FighterInfo 
		{ 
			get 
			{ 
				return fighterInfo; 
			} 
			set 
			{ 
				// GridObject is set first so the grid base sees the new object even when the value
				// is null.
				GridObject = value;
				// Unhooks the previous fighter so its signals no longer redraw this widget once it
				// shows a different fighter.
				if(fighterInfo != null)
				{
					fighterInfo.FighterInfoUpdated.Disconnect(OnFighterInfoUpdated);
					fighterInfo.FighterDynamicInfoUpdated.Disconnect(OnFighterDynamicInfoUpdated);
					fighterInfo.Clone.Disconnect(OnFighterCloneUpdated);
				}

				fighterInfo = value;
				if(fighterInfo != null)
				{
					if(PowerRating != null)
					{
						PowerRating.text = string.Empty;
					}

					fighterInfo.FighterInfoUpdated.Connect(OnFighterInfoUpdated);
					fighterInfo.FighterDynamicInfoUpdated.Connect(OnFighterDynamicInfoUpdated);
					fighterInfo.Clone.Connect(OnFighterCloneUpdated);

					// Pushes HP and deck state for the new fighter before the full redraw below.
					OnFighterDynamicInfoSet();
					OnFighterDeckUpdated();
				}

				// Runs for null as well, so an emptied slot clears its texts and hides
				// fighter-only elements.
				OnFighterInfoSet();

				if(AddFighterOverlay != null)
				{
					AddFighterOverlay.gameObject.SetActiveSafe(fighterInfo == null);
				}
			} 
		}

		/// <summary>
		/// Large portrait position from the prefab, captured in Awake; pivot offsets are added to
		/// this, never to the current position, so repeated loads don't accumulate.
		/// </summary>
		private Vector2 originalPortraitAnchor;

		/// <summary>
		/// Selector rect and its size when shown; OnDropdownCancel restores this size and
		/// OnDropdownButtonClicked grows from it.
		/// </summary>
		private RectTransform deckButtonRect;
		/// <summary>
		/// Running width animation, or null once it has finished; kept so a new click can stop it
		/// first.
		/// </summary>
		private System.Collections.IEnumerator deckScaleRoutine;
		private Vector2 startDeckSizeDelta;

		//Events
		public Action<CharacterInfoWidget> HealFighterSelected { get; set; }
		public Action<CharacterInfoWidget> AnimationComplete { get; set; }
		private static Action<string> dng;
		private static Action<string> dnf;

		protected override void Awake ()
		{
			base.Awake ();

			originalPortraitAnchor = LargePortrait == null ? Vector2.zero : LargePortrait.rectTransform.anchoredPosition;
		}

		/// <summary>
		/// Disconnects from the fighter's signals and button/selector callbacks so they don't call
		/// into a destroyed widget.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(fighterInfo != null)
			{
				fighterInfo.FighterInfoUpdated.Disconnect(OnFighterInfoUpdated);
				fighterInfo.FighterDynamicInfoUpdated.Disconnect(OnFighterDynamicInfoUpdated);
				fighterInfo.Clone.Disconnect(OnFighterCloneUpdated);
			}
			if(ShowAIButton != null)
			{
				ShowAIButton.onClick.RemoveListener(ShowAI);
			}
			if(DeckSelector != null)
			{
				DeckSelector.DeckSelectedCallback -= UpdateDeckShowcase;
			}
		}

		/// <summary>
		/// Per frame: the fighter recomputes its current HP, and the knockout overlay and countdown
		/// are refreshed.
		/// </summary>
		public override void Update ()
		{
			if(fighterInfo != null)
			{
				fighterInfo.ProcessCurrentHP();
				UpdateKnockedOutTimer();
			}
		}

		//Setup
		public override void Initialize ()
		{
			base.Initialize ();

			// Goes through the property setter rather than the field, so signal hookups and the
			// first redraw happen here.
			FighterInfo = GridObject as FighterInfo;

			if(ShowAIButton != null)
			{
				ShowAIButton.onClick.AddListener(ShowAI);
			}
			if(DeckSelector != null && fighterInfo == null)
			{
				DeckSelector.gameObject.SetActiveSafe(false);
			}

			UpdateLocalWidget();
			UpdateKnockedOutTimer();
		}

		#region Gets/Sets
		//Events
		//Call this if the fighter info is not going to be replaced, but the fighter's deck has been updated
		public void OnFighterDeckUpdated()
		{
			if(fighterInfo != null)
			{
				if(DeckSelector != null)
				{
					DeckSelector.FighterInfo = fighterInfo;
				}
				if(DeckShowcaseView != null && fighterInfo.ActiveDeck != null)
				{
					DeckShowcaseView.UpdateDeck(fighterInfo.ActiveDeck.DeckName, this.FighterInfo.ActiveDeck.Cards);
				}
			}
			UpdateLocalWidget();
		}

		public void HealFighter()
		{
			if(HealFighterSelected != null)
			{
				HealFighterSelected(this);
            }
		}

		/// <summary>
		/// Only toggles DisabledOverlay. While a fighter is set, UpdateKnockedOutTimer sets the
		/// same overlay from the knockout state on every frame.
		/// </summary>
		public virtual void SetDisabled(bool disable)
		{
			if(DisabledOverlay != null)
			{
				DisabledOverlay.gameObject.SetActiveSafe(disable);
			}
		}
        #endregion Gets/Sets

        #region Deck Selection
        /// <summary>
        /// Ends by showing the selector for the current fighter. The callback is removed before it
        /// is added, so repeated calls leave a single subscription. The rect size captured here is
        /// what cancel restores.
        /// </summary>
        public void ShowDeckSelector(bool show)
		{
			if(DeckSelector == null)
			{
				return;
			}

			if(fighterInfo == null)
			{
				DeckSelector.gameObject.SetActiveSafe(false);
				return;
			}

			DeckSelector.gameObject.SetActiveSafe(show);
			DeckSelector.FighterInfo = fighterInfo;
			DeckSelector.DropDownPointerClick = () => OnDropdownButtonClicked();
			DeckSelector.DropDownCancel = () => OnDropdownCancel();
			deckButtonRect = DeckSelector.GetComponent<RectTransform>();
			startDeckSizeDelta = deckButtonRect.rect.size;

			DeckSelector.DeckSelectedCallback -= UpdateDeckShowcase;
			DeckSelector.DeckSelectedCallback += UpdateDeckShowcase;

			if(DeckShowcaseView != null && fighterInfo.ActiveDeck != null)
			{
				DeckShowcaseView.UpdateDeck(fighterInfo.ActiveDeck.DeckName, this.FighterInfo.ActiveDeck.Cards);
			}
		}

		public void ShowDeckShowcase(bool show)
		{
			if(DeckShowcaseView == null)
			{
				return;
			}

			if(fighterInfo == null)
			{
				DeckShowcaseView.gameObject.SetActiveSafe(false);
			}

			DeckShowcaseView.gameObject.SetActiveSafe(show);
			return;
		}

		/// <summary>
		/// Animates sizeDelta with a normalized time that advances by deltaTime/time per frame.
		/// With time 0.25 at 60 fps that is about 0.067 per frame, so about 15 frames. It then
		/// snaps to the end size and clears deckScaleRoutine.
		/// </summary>
		private System.Collections.IEnumerator ScaleRectCouroutine(RectTransform rect, Vector2 start, Vector2 end, float time)
		{
			float currentTime = 0.0f;
			while(currentTime <= 1.0f)
			{
				rect.sizeDelta = Vector2.Lerp(start, end, currentTime);
				currentTime += Time.deltaTime/time;
				yield return new WaitForEndOfFrame();
			}

			rect.sizeDelta = end;
			deckScaleRoutine = null;
		}

		private void UpdateDeckShowcase(DeckInfo deckInfo)
		{
			if(fighterInfo != null && fighterInfo.ActiveDeck != null && DeckShowcaseView != null)
			{
				DeckShowcaseView.UpdateDeck(fighterInfo.ActiveDeck.DeckName, this.FighterInfo.ActiveDeck.Cards);
			}
		}
		#endregion Deck Selection

		//Callbacks
		protected override void OnItemSelected()
		{
			ZalviDor.Common.AudioService.Instance.PlaySystemSE("ps_tap_02");
		}

		//Events
		private void OnFighterInventoryUpdated()
		{
			if(Histogram != null)
			{
				Histogram.SetHistogram(fighterInfo.ActiveDeck);
			}
			if(ActiveDeckName != null && fighterInfo.ActiveDeck != null)
			{
				ActiveDeckName.text = fighterInfo.ActiveDeck.DeckName;
			}
		}

		/// <summary>
		/// Stops any running animation first, so two routines never fight over the size. It then
		/// widens the selector from its captured size to 330 units while keeping the current
		/// height.
		/// </summary>
		private void OnDropdownButtonClicked()
		{
			if(deckScaleRoutine != null)
			{
				StopCoroutine(deckScaleRoutine);
			}
			deckScaleRoutine = ScaleRectCouroutine(deckButtonRect, startDeckSizeDelta, new Vector2(330.0f, deckButtonRect.sizeDelta.y), 0.25f);
			StartCoroutine(deckScaleRoutine);
		}

		private void OnDropdownCancel()
		{
			deckButtonRect.sizeDelta = startDeckSizeDelta;
		}

		/// <summary>
		/// Full redraw from fighterInfo. Each reference is null-checked, so a prefab may omit any
		/// element, and a null fighter clears texts and hides fighter-only parts.
		/// </summary>
		protected virtual void OnFighterInfoSet()
		{
			//Set portrait
			if(SmallPortrait != null)
			{
				SmallPortrait.CrossFadeAlpha(fighterInfo == null ? 0 : 1, 0f, true);
				if(fighterInfo != null)
				{
					SmallPortrait.sprite = fighterInfo.GetSmallPortrait();
				}
			}

			if(LargePortrait != null)
			{
				// Hidden at once; the full portrait loads through a callback, and
				// OnFullPortraitLoaded fades it in over 0.2 s.
				LargePortrait.CrossFadeAlpha(0.0f, 0.0f, true);
				if(fighterInfo != null)
				{
					ZalviDor.Common.UIResourceService.Instance.GetFighterFullPortrait(fighterInfo.FighterId,	OnFullPortraitLoaded);
				}
			}

			if(Name != null)
			{
				Name.text = fighterInfo == null ? string.Empty : fighterInfo.FighterDefinition.DisplayNameShort.ToUpper();
			}

			if(LongName != null)
			{
				LongName.text = fighterInfo == null ? string.Empty : fighterInfo.FighterDefinition.DisplayNameLong.ToUpper();
			}

			if(ShowAIButton != null)
			{
				ShowAIButton.gameObject.SetActiveSafe(fighterInfo != null && fighterInfo.Clone.Value != null);
			}

			//Set stars
			if(RarityStars != null)
			{
				RarityStars.gameObject.SetActiveSafe(fighterInfo != null);
				if(fighterInfo != null)
				{
					RarityStars.SetStars(fighterInfo == null ? 0 : fighterInfo.FighterRarity);
				}
			}

			//Set element icon
			if(Element != null)
			{
				Element.CrossFadeAlpha(fighterInfo == null ? 0 : 1, 0f, true);
				if(fighterInfo != null)
				{
					Element.sprite = ElementDefinition.GetElementImageForFighter(FighterInfo.FighterDefinition);
				}
			}

			if(PowerRating != null)
			{
				PowerRating.text = fighterInfo == null ? string.Empty : fighterInfo.GetPowerRating().ToString();
			}

			//ElementalBackground
			if(ElementalBackground != null && fighterInfo != null)
			{
				String element = "bg_{0}";
				// Maps the element to a background sprite: Earth → bg_green, Fire → bg_red,
				// Lightning → bg_yellow, Water → bg_blue.
				switch(FighterInfo.FighterDefinition.Element)
				{
					case ElementDefinition.ElementType.Earth:
					{
						element = "bg_green";
						break;
					}
					case ElementDefinition.ElementType.Fire:
					{
						element = "bg_red";
						break;
					}
					case ElementDefinition.ElementType.Lightning:
					{
						element = "bg_yellow";
						break;
					}
					case ElementDefinition.ElementType.Water:
					{
						element = "bg_blue";
						break;
					}
					default:
					{
						break;
					}
				}
				ElementalBackground.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(element);
			}

		    if (OwnerName != null && fighterInfo != null)
		    {
		            // An OwnerId of "LocalFighter" marks the player's own fighter, so the owner
		            // label is hidden. Otherwise the friend list is fetched and the label gets the
		            // name of the first friend whose fighter has this OwnerId; with no match, the
		            // text is left unchanged.
		            if (fighterInfo.OwnerId != "LocalFighter")
		            {
					    OwnerName.gameObject.SetActiveSafe(true);

						var ownerId = fighterInfo.OwnerId;
						SocialService.Instance.GetFriends(
			                friends =>
		                    {
		                        for (var i = 0; i < friends.Count; ++i)
		                        {
		                            if (friends[i].fighter.OwnerId == ownerId)
		                            {
		                                OwnerName.text = friends[i].name;
		                                break;
		                            }
		                        }
		                    },
		                error => D.Error(error));
		            }
					else
					{
						OwnerName.gameObject.SetActiveSafe(false);
					}
		    }

			//Cooldown stuff
			if(CooldownText != null && BorrowCooldownContainer != null && fighterInfo != null)
			{
				bool showCooldown = false;
					if(fighterInfo.OwnerId != "LocalFighter")
					{
						var ownerId = fighterInfo.OwnerId;
						// Looks for the owner among friends on cooldown and shows the time left,
						// coolDownEnd minus UTC now, formatted down to minutes. The callback turns
						// the container and text on itself when it finds a match.
						SocialService.Instance.OnCooldownFriends(
							friends =>
							{
								for(int i = 0; i < friends.Count; i++)
								{
									if(friends[i].fighter.OwnerId == ownerId)
									{
										showCooldown = true;
										BorrowCooldownContainer.gameObject.SetActiveSafe(true);
										CooldownText.gameObject.SetActiveSafe(true);
										CooldownText.text = DateTimeHelper.GetFormatedTime(( new TimeSpan(friends[i].coolDownEnd.Ticks - DateTime.UtcNow.Ticks)),
										DateTimeHelper.TimeComponent.Minutes
									);
										break;
									}
								}
							},
							error => D.Error(error));
					}
					// Hides both unless the callback has already run before this line and set
					// showCooldown.
					BorrowCooldownContainer.gameObject.SetActiveSafe(showCooldown);
					CooldownText.gameObject.SetActiveSafe(showCooldown);
			}

			if(BoostIcon != null)
			{
				BoostIcon.gameObject.SetActiveSafe(fighterInfo != null && fighterInfo.BoostTimeLeft > 0);
			}

			if(CooldownContainer != null)
			{
				CooldownContainer.gameObject.SetActiveSafe(fighterInfo != null && fighterInfo.BoostTimeLeft > 0);
			}

			if(MaxHealthText != null)
			{
				MaxHealthText.text = fighterInfo == null ? string.Empty : fighterInfo.FighterHPMax.ToString();
			}

			if(HealthRegenRateText != null)
			{
				HealthRegenRateText.text = fighterInfo == null ? string.Empty : string.Format("{0}HP/s", fighterInfo.FighterHpRegenRate);
			}

			// A null fighter uses rarity 0, so FighterRarityMap must contain key 0 even for an
			// empty slot.
			int rarity = fighterInfo == null ? 0 : fighterInfo.FighterRarity;

			string rarityName = GameDataStore.Instance.FighterRarityMap[rarity].RarityName;

			if(InfoBoxBackground != null)
			{
				string mini = IsMini ? "_mini" : string.Empty;
				InfoBoxBackground.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("info_bg_{0}{1}", rarityName, mini));
			}

			// More corners appear as rarity rises: TL and BR from 1, TR from 2, BL from 3. For
			// example, rarity 2 shows TL, BR and TR and hides BL.
			if(CornerBottomLeft != null)
			{
				CornerBottomLeft.gameObject.SetActiveSafe(rarity >= 3);
				if(rarity >= 3)
				{
					CornerBottomLeft.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("fighter_{0}_BL_decor", rarityName));
				}
			}
			if(CornerTopLeft != null)
			{
				CornerTopLeft.gameObject.SetActiveSafe(rarity >= 1);
				if(rarity >= 1)
				{
					CornerTopLeft.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("fighter_{0}_TL_decor", rarityName));
				}
			}
			if(CornerBottomRight != null)
			{
				CornerBottomRight.gameObject.SetActiveSafe(rarity >= 1);
				if(rarity >= 1)
				{
					CornerBottomRight.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("fighter_{0}_BR_decor", rarityName));
				}
			}
			if(CornerTopRight != null)
			{
				CornerTopRight.gameObject.SetActiveSafe(rarity >= 2);
				if(rarity >= 2)
				{
					CornerTopRight.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("fighter_{0}_TR_decor", rarityName));
				}
			}
			if(Level != null)
			{
				Level.text = fighterInfo == null ? string.Empty : string.Format("Lvl.{0}", fighterInfo.FighterLevel);
			}

			if(HPBar != null)
			{
				HPBar.gameObject.SetActiveSafe(fighterInfo != null);
			}

			if(RarityBackground != null)
			{
				RarityBackground.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(string.Format("fighter_bg_{0}_sliced", rarityName));
			}

			// Hidden on every redraw, including those from OnFighterInfoUpdated; callers must call
			// ShowDeckSelector or ShowDeckShowcase again to show them.
			if(DeckSelector != null)
			{
				DeckSelector.gameObject.SetActiveSafe(false);
			}

			if(DeckShowcaseView != null)
			{
				DeckShowcaseView.gameObject.SetActiveSafe(false);
			}

            if (LockIcon != null)
            {
                LockIcon.gameObject.SetActiveSafe(false);
                if (fighterInfo != null)
                {
                    LockIcon.gameObject.SetActiveSafe(fighterInfo.IsLockedFighter);
                }
            }
		}
				
		/// <summary>
		/// Sets the HP bar from the fighter's max and current HP. Negative HP is clamped to 0 for
		/// the bar, so -5 shows as 0. It has no null check: callers reach it only with a fighter
		/// set.
		/// </summary>
		private void OnFighterDynamicInfoSet()
		{
			//Set the HP bar
			if(HPBar != null)
			{
				HPBar.MaxValue = fighterInfo.FighterHPMax;
				HPBar.Value = Mathf.Max(0, fighterInfo.FighterHPCurrent);
			}
		}

		//Events
		protected virtual void OnFighterInfoUpdated(bool updated)
		{
			OnFighterInfoSet();
			OnFighterDynamicInfoSet();
			SetDisabled(!FighterInfo.IsInventoryUpdated);
		}

		protected virtual void OnFighterDynamicInfoUpdated(bool updated)
		{
			OnFighterDynamicInfoSet();
		}

		protected virtual void OnFighterCloneUpdated(ZalviDor.GameSystem.FighterCloning.FighterClone clone)
		{ 
			if(ShowAIButton != null)
			{
				ShowAIButton.gameObject.SetActiveSafe(clone != null);
			}
		}

		private void ShowAI()
		{
			var cloningService = ZalviDor.GameSystem.FighterCloning.FighterCloningService.Instance;
			if(FighterInfo != null && FighterInfo.Clone.Value != null)
			{
				cloningService.ShowUI(FighterInfo.Clone.Value);
			}
		}
			
		/// <summary>
		/// KnockedOutTimeLeft is in milliseconds and is shown as mm:ss. For example, 125000 ms
		/// gives ts.Minutes 2 and ts.Seconds 5, so "02:05". Locked fighters show no timer.
		/// </summary>
		private void UpdateKnockedOutTimer()
		{	
			if(DisabledOverlay != null)
			{
				if(fighterInfo == null)
				{
					DisabledOverlay.gameObject.SetActiveSafe(false);	
				}
				else
				{
					DisabledOverlay.gameObject.SetActiveSafe(fighterInfo.FighterKnockedOut);
					if(fighterInfo.FighterKnockedOut && DisabledTimer != null)
					{
						if(fighterInfo.IsLockedFighter)
						{
							DisabledTimer.transform.parent.gameObject.SetActiveSafe(false);
						}
						else
						{
							DisabledTimer.transform.parent.gameObject.SetActiveSafe(true);
							TimeSpan ts = TimeSpan.FromMilliseconds(fighterInfo.KnockedOutTimeLeft);
							DisabledTimer.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
						}
					}
				}
			}
		}

        #region Loading Full Sized Portraits
        /// <summary>
        /// Ignores a missing image or target. The large portrait fades in over 0.2 s.
        /// </summary>
        private void OnFullPortraitLoaded(Sprite portrait)
		{
			if(LargePortrait == null || portrait == null)
			{
				return;
			}

			LargePortrait.sprite = portrait;
			LargePortrait.CrossFadeAlpha(1.0f, 0.2f, true);
			if(UsePivotForFullPortrait)
			{
				Vector2 center = LargePortrait.sprite.rect.center;
				Vector2 pivot = LargePortrait.sprite.pivot;
				// Offset from pivot to sprite centre. For a 512×1024 sprite at the texture origin
				// with its pivot at bottom centre (256,0), the centre is (256,512) and the offset
				// is (0,512).
				Vector2 diff = center - pivot;
				LargePortrait.rectTransform.anchoredPosition = originalPortraitAnchor + diff;
			}
		}

		private void OnPlaceholderFullPortraitSet(Sprite placeholder)
		{
			LargePortrait.sprite = placeholder;
		}
        #endregion Loading Full Sized Portraits

        /// <summary>
        /// Activates the widget and then hides it again only if there is no fighter and no
        /// add-fighter overlay to show in its place.
        /// </summary>
        private void UpdateLocalWidget()
		{
			gameObject.SetActiveSafe(true);
			if(fighterInfo == null && AddFighterOverlay == null)
			{
				gameObject.SetActiveSafe(false);
			}
		}

		//Callbacks
		public virtual void OnResultSet(ZalviDor.Common.BattleResults.ResultType resultType, bool isInit)
		{
			if(WinOverlay != null)
			{
				WinOverlay.gameObject.SetActiveSafe(true);
			}
			if(LossOverlay != null)
			{
				LossOverlay.gameObject.SetActiveSafe(true);
			}

			bool showOverlay = resultType != ZalviDor.Common.BattleResults.ResultType.None;

			SetDisabled(showOverlay);

			if(showOverlay)
			{
				IsSelectable = false;

				// The result is seen from this fighter's side: an attacker wins on Win, and a
				// defender wins on Loss.
				bool win = (IsAttacker && resultType == ZalviDor.Common.BattleResults.ResultType.Win) 
							|| 
							(!IsAttacker && resultType == ZalviDor.Common.BattleResults.ResultType.Loss);

				// On init the alphas are set at once. Otherwise only LossOverlay is tweened, to 0
				// or 1 over one second.
				if(isInit)
				{
					WinOverlay.alpha = win ? 1 : 0;
					LossOverlay.alpha = win ? 0 : 1;
				}
				else
				{
					LeanTween.alphaCanvas(LossOverlay, win ? 0 : 1, 1.0f);
				}
			}
			else
			{
				WinOverlay.alpha = 0.0f;
				LossOverlay.alpha = 0.0f;
			}
		}

		/// <summary>
		/// Greys out the widget when a fighter is set but is not healthy. Layout placement calls
		/// this through OnItemPlacedInLayout.
		/// </summary>
		public void UpdateDisabledOverlay()
		{		
			SetDisabled(fighterInfo != null && !fighterInfo.IsHealthy);
		}

		//Callbacks
		public override void OnItemPlacedInLayout(bool animateIn)
		{
			base.OnItemPlacedInLayout(animateIn);

			UpdateDisabledOverlay();
		}
	
		#region overlay
		public CanvasGroup	WinOverlay;
		public CanvasGroup	LossOverlay;
		#endregion overlay

		//Dojo
		#region Dojo
		[Header("Dojo")]
		public bool IsAttacker;	// Is this an attacking fighter?  If so, set to true.  
		#endregion Dojo

		//AddFighter
		#region AddFighter
		[Header("AddFighter")]
		public GameObject AddFighterOverlay;
		#endregion AddFighter
	}
}
