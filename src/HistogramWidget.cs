/*
 * Draws a deck's spread over card categories as ranked bars. It counts the deck's cards per
 * category, adds zero entries for categories 0 to 4, then walks the categories from most to least
 * common. Each category's icon is found in MoveIcons by matching the icon's GameObject name to the
 * category name. The icon is shown and moved to the sibling position of its rank, and the bar at
 * that rank gets a fill scaled so that the largest category fills completely.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;


public class HistogramWidget : BaseMonoBehaviour
{
    public UnityEngine.UI.Image[] MoveIcons;
    public UnityEngine.UI.Image[] HistogramBars;

    public void SetHistogram(Jalrivia.GameSystem.DeckInfo activeDeck)
    {

        if (activeDeck == null || activeDeck.Cards == null)
        {
            Debug.Log("SetHistogram Failed");
            return;
        }

        var categoryCounts = new System.Collections.Generic.Dictionary<CardDefinition.CardCategory, int>();
        for (var i = 0; i < activeDeck.Cards.Count; i++)
        {
            if (categoryCounts.ContainsKey(activeDeck.Cards[i].CardDefinition.Category))
                categoryCounts[activeDeck.Cards[i].CardDefinition.Category]++;
            else
                categoryCounts.Add(activeDeck.Cards[i].CardDefinition.Category, 1);
        }

        // Casting 0 to 4 to the category enum gives each of those categories an entry, so empty
        // categories still get a ranked slot with an empty bar.
        for (var i = 0; i < 5; ++i)
        {
            if (!categoryCounts.ContainsKey((CardDefinition.CardCategory)i))
            {
                categoryCounts.Add((CardDefinition.CardCategory)i, 0);
            }
        }

        var attackCounter = 0;
        var sum = activeDeck.Cards.Count;
        var maxPercent = 0f;

        // Because the order is descending, the first nonzero count sets maxPercent and later bars
        // are fractions of it: counts 5, 3 and 2 in a 10-card deck give 0.5, 0.3 and 0.2, which
        // become fills of 1, 0.6 and 0.4.
        foreach (var kv in categoryCounts.OrderByDescending(r => r.Value))
        {
            var extraWazaForDeck = FindByName(kv.Key.ToString());

            // Categories ranked past the number of bars still advance attackCounter but get no
            // icon or bar change.
            if (attackCounter < HistogramBars.Length)
            {
                extraWazaForDeck.gameObject.SetActiveSafe(true);

                if (extraWazaForDeck.transform.GetSiblingIndex() != attackCounter)
                {
                    extraWazaForDeck.transform.SetSiblingIndex(attackCounter);
                }

                if (kv.Value > 0)
                {
                    var percent = kv.Value / (float)sum;

                    if (percent > maxPercent)
                        maxPercent = percent;

                    HistogramBars[attackCounter].fillAmount = percent / maxPercent;
                }
                else
                    HistogramBars[attackCounter].fillAmount = 0;
            }
            attackCounter++;
        }

        // Icons from index attackCounter up to the bar count are hidden.
        for (var i = attackCounter; i < HistogramBars.Length; i++)
        {
            MoveIcons[i].gameObject.SetActiveSafe(false);
        }
    }
    /// <summary>
    /// Returns the first icon whose GameObject name equals the given string, or null when none
    /// matches.
    /// </summary>
    private UnityEngine.GameObject FindByName(string wazaName)
    {
        for (var i = 0; i < MoveIcons.Length; ++i)
        {
            if (MoveIcons[i].name == wazaName)
                return MoveIcons[i].gameObject;
        }
        return null;
    }
}
