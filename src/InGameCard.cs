/*
 * Shows one card: assigning CardInfo stores it and at once refreshes the move image and the name
 * from its CardDefinition.
 */
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem;
using UnityEngine.UI;
using ZalviDor.Common;

public class InGameCard:BaseMonoBehaviour
{
	public Image CardImage;
	public Text CardName;

	private CardInfo cardInfo;

	public CardInfo CardInfo
	{
		get
		{
            return cardInfo;
		}
		set
		{
            cardInfo = value;

            OnCardInfoSet();
		}
	}

    private void OnCardInfoSet()
    {
        // The sprite returned here is applied straight away. ImageLoaded is also passed as the
        // callback, so a sprite delivered later goes through the same assignment.
        ImageLoaded(UIResourceService.Instance.GetCardMoveImage(CardInfo.CardDefinition, ImageLoaded));
        CardName.text = cardInfo.CardDefinition.Name;
    }

    private void ImageLoaded(Sprite sprite)
    {
        CardImage.sprite = sprite;
    }

    /// <summary>
    /// Empty; selecting does nothing here.
    /// </summary>
    public void CardSelected()
	{
	}
}
