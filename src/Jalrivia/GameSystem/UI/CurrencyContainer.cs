/*
 * Shows one currency entry by putting a sprite into an Image and an already formatted quantity
 * string into a Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class CurrencyContainer : MonoBehaviour
    {
        public Image Image;
        public Text Value;

        public void Initialize(Sprite sprite, string value)
        {
            this.Image.sprite = sprite;
            this.Value.text = value;
        }
    }
}
