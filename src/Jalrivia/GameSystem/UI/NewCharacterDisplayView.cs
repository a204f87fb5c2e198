/*
 * Holds inspector-assigned UI references that NewCharacterDisplayController fills in and toggles;
 * it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem;

namespace Jalrivia.GameSystem.UI
{
    public class NewCharacterDisplayView : MonoBehaviour
    {
        public Button BackButton;
        public Button InfoButton;
        public Text Title;
        public Text Bio;
        public GameObject InfoContainer;
        public Image Element;
        public Image Icon;
    }
}
