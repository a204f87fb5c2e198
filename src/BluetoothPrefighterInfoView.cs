/*
 * Fills one fighter summary panel from a fighter and a deck: rarity icons, fighter and deck names
 * from the deck, level, element icon, and one category icon per deck card.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.GameData;

public class BluetoothPrefighterInfoView : MonoBehaviour
{
    public Image[] rarities;
    public Text charaNameUI;
    public Text levelUI;
    public Text userNameUI;
    public Text deckNameUI;
    public Image elementUI;
    public Image[] deckCardWazaTypeIcons;

    public void Setup(FighterInfo fighter, DeckInfo deck)
    {
        // レアリティ
        for (int i = 0; i < rarities.Length; i++)
        {
            // Shows the first FighterRarity icons; with rarity 3 and five icons, icons 0 to 2 show
            // and icons 3 and 4 are hidden.
            rarities[i].gameObject.SetActive(i < fighter.FighterRarity);
        }

        charaNameUI.text = deck.FighterName;
        levelUI.text = "Lv." + fighter.FighterLevel;
        userNameUI.text = "UserName";
        deckNameUI.text = deck.DeckName;
        // 属性
        elementUI.sprite = ElementDefinition.GetElementImageForFighter(fighter.FighterDefinition);

        // 技カテゴリ
        for (int i = 0; i < deck.Cards.Count; i++)
        {
            deckCardWazaTypeIcons[i].sprite = deck.Cards[i].GetCategoryImage();
        }

    }
}
