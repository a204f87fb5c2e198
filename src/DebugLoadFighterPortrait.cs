/*
 * Moves two portrait images so that each sprite's content sits at an offset from the anchored
 * position recorded at startup. Awake records both starting anchors once. Each per-side method
 * passes its image and that saved anchor to RepositionPortrait, which works out the offset again
 * from the saved value.
 */
using ZalviDor.Common;
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.UI;


public class DebugLoadFighterPortrait:BaseMonoBehaviour
{
    public Image LeftPortrait;
    public Image RightPortrait;

    private Vector2 leftPortraitAnchor;
    private Vector2 rightPortraitAnchor;

    /// <summary>
    /// Must run before any reposition call, because every later offset is added to the anchors read
    /// here.
    /// </summary>
    private void Awake()
    {
        leftPortraitAnchor = LeftPortrait.rectTransform.anchoredPosition;
        rightPortraitAnchor = RightPortrait.rectTransform.anchoredPosition;
    }

    public void RepositionLeftPortrait()
    {
        RepositionPortrait(LeftPortrait, leftPortraitAnchor);
    }

    public void RepositionRightPortrait()
    {
        RepositionPortrait(RightPortrait, rightPortraitAnchor);
    }

    public void RepositionPortrait(Image portrait, Vector2 originalAnchor)
    {
        // This is the rect center minus the pivot, in sprite pixels. A 200x400 rect at the texture
        // origin with pivot (100,0) gives (100,200)-(100,0) = (0,200).
        Vector2 portraitBottom = portrait.sprite.rect.center - portrait.sprite.pivot;
        // Built from the saved anchor rather than the current one, so repeated calls land on the
        // same spot instead of drifting.
        portrait.rectTransform.anchoredPosition = originalAnchor + portraitBottom;
    }

}
