/*
 * Shows the detail box for one mastery node. The modifier is written as a percentage when the
 * node's effect multiplies and as a plain number otherwise. The category then picks which icon is
 * enabled, with the plain or unlocked variant chosen by whether an info object was passed. For
 * utility nodes the icon is picked from per-element arrays using the given element.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MasteryTreeInfoBox : BaseMonoBehaviour
    {
        public Text ModifierText;
        public Image BasicImage;
        public Image BasicUnlockedImage;
        public Image WazaImage;
        public Image WazaUnlockedImage;
        public Image[] UtilityImages;
        public Image[] UtilityUnlockedImages;

        public void InitializeState(MasteryNodeInfo nodeInfo, Definitions.ElementDefinition.ElementType element )
        {
            var active = nodeInfo != null;

            // With Multiply, an EffectValue of 0.25 becomes 25 and is shown as "25%". Any other
            // math shows the value unchanged, for example "5".
            if(nodeInfo.Definition.EffectMath == MasteryNodeDefinition.eEffectMath.Multiply )
            {
                ModifierText.text = (nodeInfo.Definition.EffectValue * 100f).ToString() + "%";
            }
            else
            {
                ModifierText.text = nodeInfo.Definition.EffectValue.ToString();
            }


            switch( nodeInfo.Definition.NodeCategory)
            {
                case MasteryNodeDefinition.eNodeCategory.Basic:
                    BasicImage.enabled = !active;
                    BasicUnlockedImage.enabled = active;
                    WazaImage.enabled = false;
                    WazaUnlockedImage.enabled = false;

                    // Both utility arrays are indexed with the length of UtilityImages, so
                    // UtilityUnlockedImages must be at least as long.
                    for(int i = 0; i < UtilityImages.Length; i++)
                    {
                        UtilityImages[i].enabled = false;
                        UtilityUnlockedImages[i].enabled = false;
                    }
                    break;
                case MasteryNodeDefinition.eNodeCategory.Utility:
                    BasicImage.enabled = false;
                    BasicUnlockedImage.enabled = false;
                    WazaImage.enabled  = false;
                    WazaUnlockedImage.enabled = false;

                    for (int i = 0; i < UtilityImages.Length; i++)
                    {
                        // Array index i is cast to ElementType, so slot i must hold the icon for
                        // the element whose enum value is i. At most one slot is lit, and none if
                        // the element's value is outside the array.
                        var selectedCategory = element == (Definitions.ElementDefinition.ElementType)i;
                        UtilityImages[i].enabled = selectedCategory && !active;
                        UtilityUnlockedImages[i].enabled = selectedCategory && active;
                    }

                    break;
                case MasteryNodeDefinition.eNodeCategory.Waza:
                    BasicImage.enabled = false;
                    BasicUnlockedImage.enabled = false;
                    WazaImage.enabled  = !active;
                    WazaUnlockedImage.enabled = active;

                    for (int i = 0; i < UtilityImages.Length; i++)
                    {
                        UtilityImages[i].enabled = false;
                        UtilityUnlockedImages[i].enabled = false;
                    }
                    break;
            }
            
        }
    }
}
