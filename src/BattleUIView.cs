/*
 * Builds the battle screen's UI. Initialize stores the model, then makes one object per
 * BattleUIComponent from the inspector prefabs, parents each under ParentTransform and leaves it
 * inactive. Each instance is kept both in a typed property and in the Components array at its enum
 * index, so callers such as BattleUIController can show or hide any part by enum value. Once all
 * parts are built, the card deck is re-anchored to the bottom-right corner. The properties and
 * Components slots stay null until Initialize has run.
 */
using System;
using ZalviDor.ElbeTo;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using Jalrivia.Shared.MVC.Views;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class BattleUIView : BaseUIView
{

    /// <summary>
    /// Each value doubles as that part's slot in Components, so the values must stay consecutive
    /// from 0 with no gaps.
    /// </summary>
    public enum BattleUIComponent
    {
        Subtitle = 0,
        Battle = 1,
        Makuai = 2,
        Deck = 3,
        RivalDeck = 4,
        Rage = 5,
        Pointer = 6,
        FightImage = 7,
        FightDojo1stImage = 8,
        FightDojo2ndImage = 9,
        FightDojoFinalImage = 10,
        KOImage = 11,
        TimeUpImage = 12,
        WinImage = 13,
        LoseImage = 14,
        DrawImage = 15,
        FightRound1Image = 16,
        FightRound2Image = 17,
        FightFinalRoundImage = 18,
        GreatImage = 19,
        PerfectImage = 20,
        DoubleKOImage = 21,



        /// <summary>
        /// Components is sized from this value and DisableAll loops up to it, so a new part takes
        /// the next number and this value grows to match.
        /// </summary>
        NumComponents = 22     // KEEP THIS LAST!!!
    }


    /// <summary>
    /// Every instantiated part is parented here, keeping its prefab's local layout.
    /// </summary>
    public RectTransform ParentTransform;

    /// <summary>
    /// InstantiateChildren copies each prefab once without checking for null, so every prefab must
    /// be assigned before Initialize.
    /// </summary>
    public UI_Subtitle SubtitlePrefab;
    public UI_Battle BattlePrefab;
    public GameObject MakuaiPrefab;
    public UI_WazaCardDeck DeckPrefab;
    public UI_RivalWazaCardDeck RivalDeckPrefab;
    public GameObject RagePrefab;
    public UI_Pointer PointerPrefab;

    [Header("Begin fight")]
    public GameObject FightPrefab;
    public GameObject Dojo1stPrefab;
    public GameObject Dojo2ndPrefab;
    public GameObject DojoFinalPrefab;
    public GameObject Round1Prefab;
    public GameObject Round2Prefab;
    public GameObject FinalRoundPrefab;

    [Header("End fight")]
    public GameObject KOPrefab;
    public GameObject TimeUpPrefab;
    public GameObject WinPrefab;
    public GameObject LosePrefab;
    public GameObject DrawPrefab;
    public GameObject GreatPrefab;
    public GameObject PerfectPrefab;
    public GameObject DoubleKOPrefab;

    [HideInInspector]
    public GameObject[] Components = new GameObject[(int) BattleUIComponent.NumComponents];


    /// <summary>
    /// Set by Initialize; BattleUIController creates the model and passes it in.
    /// </summary>
    public BattleUIModel Model { get; private set; }
    /// <summary>
    /// Each of these properties holds the instance AddUIComponent made for the matching enum value,
    /// and is null before Initialize.
    /// </summary>
    public UI_Subtitle Subtitle
    {
        get;
        set;
    }
    public UI_Battle Battle
    {
        get;
        set;
    }
    public GameObject Makuai
    {
        get;
        set;
    }
    public UI_WazaCardDeck WazaCardDeck
    {
        get;
        set;
    }

    public UI_RivalWazaCardDeck RivalWazaCardDeck
    {
        get;
        set;
    }
    public GameObject Rage
    {
        get;
        set;
    }

    public UI_Pointer Pointer
    {
        get;
        set;
    }

    public GameObject FightImage
    {
        get;
        set;
    }
    public GameObject FightDojo1stImage
    {
        get;
        set;
    }
    public GameObject FightDojo2ndImage
    {
        get;
        set;
    }
    public GameObject FightDojoFinalImage
    {
        get;
        set;
    }

    public GameObject KOImage
    {
        get;
        set;
    }
    public GameObject TimeUpImage
    {
        get;
        set;
    }
    public GameObject WinImage
    {
        get;
        set;
    }
    public GameObject LoseImage
    {
        get;
        set;
    }
    public GameObject DrawImage
    {
        get;
        set;
    }
    public GameObject FightRound1Image
    {
        get;
        set;
    }
    public GameObject FightRound2Image
    {
        get;
        set;
    }
    public GameObject FightFinalRoundImage
    {
        get;
        set;
    }

    public GameObject GreatImage
    {
        get;
        set;
    }
    public GameObject PerfectImage
    {
        get;
        set;
    }
    public GameObject DoubleKOImage
    {
        get;
        set;
    }
    


    /// <summary>
    /// Stores the model first, logs it, then builds every child part; each call instantiates a
    /// fresh set of parts.
    /// </summary>
    public void Initialize(BattleUIModel model)
    {
        Model = model;
        D.Log(string.Format("Initialized {0}", Model.ToString()));
        InstantiateChildren();
    }

    /// <summary>
    /// Offsets the deck left by two and a half deck widths and up by half its height from the
    /// corner. A 100 by 80 deck ends at anchoredPosition (-250, 40). WazaCardDeck must already
    /// exist, so this runs after the parts are built.
    /// </summary>
    public void PositionDeck()
    {
        RectTransform deckTransform = WazaCardDeck.GetComponent<RectTransform>();

        if (deckTransform != null)
        {
            Vector2 anchorMax = deckTransform.anchorMax;
            Vector2 anchorMin = deckTransform.anchorMin;

            // Setting min and max to the same point (1, 0) makes anchoredPosition an offset from
            // the bottom-right corner rather than a stretch.
            anchorMax.x = anchorMin.x = 1;
            anchorMax.y = anchorMin.y = 0;

            deckTransform.anchorMax = anchorMax;
            deckTransform.anchorMin = anchorMin;


            Vector2 pos = deckTransform.anchoredPosition;
            pos.x = -deckTransform.rect.width*2.5f;
            pos.y = deckTransform.rect.height / 2.0f;
            deckTransform.anchoredPosition = pos;

            
        }
    }

    /// <summary>
    /// Creates the parts in enum order and stores each typed handle; PositionDeck runs last because
    /// it reads the deck's RectTransform.
    /// </summary>
    private void InstantiateChildren()
    {
        // Typed parts are found with GetComponent on the new instance, so the prefab root must
        // carry that component or the property is null.
        Subtitle = AddUIComponent(SubtitlePrefab.gameObject, BattleUIComponent.Subtitle).GetComponent<UI_Subtitle>();
        Battle = AddUIComponent(BattlePrefab.gameObject, BattleUIComponent.Battle).GetComponent<UI_Battle>();
        Makuai = AddUIComponent(MakuaiPrefab, BattleUIComponent.Makuai);
        WazaCardDeck = AddUIComponent(DeckPrefab.gameObject, BattleUIComponent.Deck).GetComponent<UI_WazaCardDeck>();
        RivalWazaCardDeck = AddUIComponent(RivalDeckPrefab.gameObject, BattleUIComponent.RivalDeck).GetComponent<UI_RivalWazaCardDeck>();
        Rage = AddUIComponent(RagePrefab, BattleUIComponent.Rage);
        Pointer = AddUIComponent(PointerPrefab.gameObject, BattleUIComponent.Pointer).GetComponent<UI_Pointer>();

        FightImage = AddUIComponent(FightPrefab, BattleUIComponent.FightImage);
        FightDojo1stImage = AddUIComponent(Dojo1stPrefab, BattleUIComponent.FightDojo1stImage);
        FightDojo2ndImage = AddUIComponent(Dojo2ndPrefab, BattleUIComponent.FightDojo2ndImage);
        FightDojoFinalImage = AddUIComponent(DojoFinalPrefab, BattleUIComponent.FightDojoFinalImage);


        KOImage = AddUIComponent(KOPrefab, BattleUIComponent.KOImage);
        TimeUpImage = AddUIComponent(TimeUpPrefab, BattleUIComponent.TimeUpImage);
        WinImage = AddUIComponent(WinPrefab, BattleUIComponent.WinImage);
        LoseImage = AddUIComponent(LosePrefab, BattleUIComponent.LoseImage);
        DrawImage = AddUIComponent(DrawPrefab, BattleUIComponent.DrawImage);
        FightRound1Image = AddUIComponent(Round1Prefab, BattleUIComponent.FightRound1Image);
        FightRound2Image = AddUIComponent(Round2Prefab, BattleUIComponent.FightRound2Image);
        FightFinalRoundImage = AddUIComponent(FinalRoundPrefab, BattleUIComponent.FightFinalRoundImage);
        GreatImage = AddUIComponent(GreatPrefab, BattleUIComponent.GreatImage);
        PerfectImage = AddUIComponent(PerfectPrefab, BattleUIComponent.PerfectImage);
        DoubleKOImage = AddUIComponent(DoubleKOPrefab, BattleUIComponent.DoubleKOImage);
        

        PositionDeck();
    }
    
    /// <summary>
    /// Makes one copy, records it in its Components slot, parents it, hides it and returns it.
    /// Passing false to SetParent keeps the prefab's local position, scale and anchors instead of
    /// preserving its world position.
    /// </summary>
    private GameObject AddUIComponent(GameObject prefab, BattleUIComponent componentType)
    {
        GameObject component = Object.Instantiate(prefab);
        Components[(int)componentType] = component;
        component.transform.SetParent(ParentTransform,false);

        // Parts start hidden; the controller shows them later through EnableComponent.
        component.gameObject.SetActiveSafe(false);
        return component;
    }
}
