/*
 * Builds and sends one deck-update analytics event for a fighter's deck. The event holds the
 * fighter's id and name, the deck Guid and a sorted card-id string. For each of five card
 * categories it also holds a rarity score and a card count, each folded over the deck through
 * GetRarityOnCategory or GetCountOnCategory. No state is kept between calls.
 */
using System;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Client;

namespace Jalrivia.GameSystem.Analytics
{
	public class DeckUpdateEventBuilder
	{
		/// <summary>
		/// Walks info.Cards once per category field. Example: Strike cards whose rarity casts to 0
		/// and 2, plus one Throw card at 1, give strike_value 4, strike_quantity 2, throw_value 2
		/// and throw_quantity 1.
		/// </summary>
		public static void DeckUpdateEventCLYDE(FighterInfo fighter, DeckInfo info)
		{
			// A null Guid is sent as an empty string, and the stun_ fields count Crumple cards.
			var clyde = new Event_Deck_Update
			{
				character_id = fighter.FighterId.ToString(),
				character_name = fighter.FighterDefinition.DisplayNameLong,
				deck_uuid = (info.Guid != null) ? info.Guid : string.Empty,
				card_ids = GetSortedCardList(info),
				strike_value = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetRarityOnCategory(next, CardDefinition.CardCategory.Strike);
					result += catReward;
					return result;
				}),
				strike_quantity = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetCountOnCategory(next, CardDefinition.CardCategory.Strike);
					result += catReward;
					return result;
				}),
				launcher_value = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetRarityOnCategory(next, CardDefinition.CardCategory.Launcher);
					result += catReward;
					return result;
				}),
				launcher_quantity = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetCountOnCategory(next, CardDefinition.CardCategory.Launcher);
					result += catReward;
					return result;
				}),
				guardbreak_value = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetRarityOnCategory(next, CardDefinition.CardCategory.GuardBreak);
					result += catReward;
					return result;
				}),
				guardbreak_quantity = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetCountOnCategory(next, CardDefinition.CardCategory.GuardBreak);
					result += catReward;
					return result;
				}),
				throw_value = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetRarityOnCategory(next, CardDefinition.CardCategory.Throw);
					result += catReward;
					return result;
				}),
				throw_quantity = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetCountOnCategory(next, CardDefinition.CardCategory.Throw);
					result += catReward;
					return result;
				}),
				stun_value = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetRarityOnCategory(next, CardDefinition.CardCategory.Crumple);
					result += catReward;
					return result;
				}),
				stun_quantity = info.Cards.Aggregate(0, (result, next) =>
				{
					int catReward = GetCountOnCategory(next, CardDefinition.CardCategory.Crumple);
					result += catReward;
					return result;
				})
			};

			ClientSideAnalytics.Instance.CreateEvent(clyde);
		}

		static string GetSortedCardList(DeckInfo info)
		{
			// "D4" pads each id to four digits (7 becomes "0007"), so for ids below 10000 text
			// order matches numeric order and equal decks give equal strings. Duplicate cards stay
			// in the list, and an empty deck yields "".
			string[] cardIds = info.Cards.Select(item => item.CardId.ToString("D4")).ToArray();
			Array.Sort(cardIds);
			return string.Join(",", cardIds);
		}

		static int GetRarityOnCategory(CardInfo info, CardDefinition.CardCategory category)
		{
			if (info.CardDefinition.Category == category)
			{
				// The +1 makes a card whose rarity casts to 0 still add 1, so each category's
				// value is at least its quantity.
				return (int)info.CardDefinition.Rarity + 1;
			}
			return 0;
		}

		static int GetCountOnCategory(CardInfo info, CardDefinition.CardCategory category)
		{
			if (info.CardDefinition.Category == category)
			{
				return 1;
			}
			return 0;
		}

	}
}
