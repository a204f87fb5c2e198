/*
 * Forwards two sequence events to delegates assigned from outside; calling either method while its
 * delegate is unassigned does nothing.
 */
using System;
using Jalrivia.Shared.Base;

public class CharacterSequenceCallbacks : BaseMonoBehaviour
{
    /// <summary>
    /// PackRewardCharacterItemView.Initialize assigns both delegates, replacing any earlier ones.
    /// </summary>
    public Action OnFinishAppearCallback;
    public Action OnShouldShowCharacterCallback;

    public void OnFinishAppear()
    {
        if (OnFinishAppearCallback != null)
        {
            OnFinishAppearCallback();
        }
    }

    public void OnShouldShowCharacter()
    {
        if (OnShouldShowCharacterCallback != null)
        {
            OnShouldShowCharacterCallback();
        }
    }
}
