/*
 * Reparents every card object held in the shared model under CardParent; InGameCardController sets
 * Model and calls CardsAdded after building the cards.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.MVC.Views;
using UnityEngine;

public class InGameCardView : BaseUIView
{
    public Transform CardParent;


    public InGameCardModel Model
    {
        get;
        set;
    }

    public void CardsAdded()
    {
        for (int i = 0; i < Model.Cards.Count; i++)
        {
            Model.Cards[i].transform.SetParent(CardParent, false);
        }
    }
}
