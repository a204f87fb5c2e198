/*
 * Shows up to four buff icons, each drawn from a pair of sprites chosen by the buff's icon number,
 * with the second image filled by frame over frame_max.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
    public class UI_Buff : MonoBehaviour
    {
        public GameObject[] IconObject = new GameObject[4];
        public Sprite[] IconSprite = new Sprite[6];
        
        public void SetInfo(int index, BattleCorePlayerInterface.BuffInfo buffInfo)
        {
            GameObject icon = IconObject[index];

            if (icon != null)
            {
                // A null buff or icon 0 hides the slot.
                if (buffInfo == null || buffInfo.icon == 0)
                {
                    // 非表示
                    icon.SetActive(false);
                }
                else
                {
                    // 表示
                    icon.SetActive(true);
                    // Icon numbers start at 1, so icon 3 uses sprites 4 and 5; a frame of 30 out
                    // of a frame_max of 120 fills a quarter.
                    int tableIndex = buffInfo.icon - 1;
                    Image[] images = icon.GetComponentsInChildren<Image>(true);
                    if (images[0] != null)
                    {
                        images[0].sprite = IconSprite[tableIndex*2];
                    }
                    if (images[1] != null)
                    {
                        images[1].sprite = IconSprite[tableIndex*2+1];
                    }
                    if (images[1] != null)
                    {
                        images[1].fillAmount = (float)buffInfo.frame / (float)buffInfo.frame_max;
                    }
                }
            }
        }

    }
}
