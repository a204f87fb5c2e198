/*
 * At Awake, collects the CharacterBuilderFilter components among its children and indexes the
 * DeckBuilder and MasteryTree ones by state in Filters.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.GameSystem.Model;
	using Jalrivia.Shared;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Linq;
	using System.Collections.Generic;
	
	
	public class CharacterBuilderFilterSet : BaseMonoBehaviour
	{
		public Image BackgroundPanel;

		public Dictionary<CharacterBuilderModel.eBuilderState, CharacterBuilderFilter> Filters { get; set; }
		
		public CharacterBuilderFilterSet()
		{
		}
		
		private void Awake()
		{
			Filters = new Dictionary<CharacterBuilderModel.eBuilderState, CharacterBuilderFilter>();
			// Children are gathered once and reused for each lookup.
			CharacterBuilderFilter[] componentsInChildren = GetComponentsInChildren<CharacterBuilderFilter>();
			AddFilter(CharacterBuilderModel.eBuilderState.DeckBuilder, componentsInChildren);
			AddFilter(CharacterBuilderModel.eBuilderState.MasteryTree, componentsInChildren);
		}
		
		private void AddFilter(CharacterBuilderModel.eBuilderState filterType, IEnumerable<CharacterBuilderFilter> childFilters)
		{
			// Uses the first child whose FilterType matches. If none matches, an error is logged
			// and null is still stored under that key, so lookups for it return null. Each state
			// is added only once, so Dictionary.Add never meets a duplicate key here.
			CharacterBuilderFilter item = childFilters.FirstOrDefault(c => c.FilterType == filterType);
			if (item == null)
				D.Error(string.Format("Filter not found for {0}", filterType.ToString()));
			Filters.Add(filterType, item);
		}
	}
}
