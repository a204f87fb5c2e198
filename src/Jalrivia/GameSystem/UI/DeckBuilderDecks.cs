/*
 * Keeps the fighter whose decks are listed and passes it to the deck selector whenever it is set.
 */
using Jalrivia.Shared.Base;
using UnityEngine;

namespace Jalrivia.GameSystem.UI {
	public class DeckBuilderDecks : BaseMonoBehaviour {
		private FighterInfo fighterInfo;
		public DeckSelectorDropdown DeckSelector;

		public FighterInfo FighterInfo { 
			get { return fighterInfo; }
			set {
				fighterInfo = value;
				DeckSelector.FighterInfo = fighterInfo;
			}
		}
	}
}
