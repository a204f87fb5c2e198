/*
 * An empty component that adds no fields or behaviour to BaseMonoBehaviour.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Panels;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI.Panels;

namespace Jalrivia.GameSystem.UI
{
    public class DebugAnimationPanelTest:BaseMonoBehaviour
    {
    }
}
