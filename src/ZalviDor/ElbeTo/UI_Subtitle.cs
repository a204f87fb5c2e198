/*
 * Puts text into the first child Text component, either directly or looked up from a localization
 * key; a null key, or localization not yet loaded, leaves the current text as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Localization;

namespace ZalviDor.ElbeTo
{
	public class UI_Subtitle : MonoBehaviour
	{
		public UI_Subtitle()
		{
		}

		public void SetKey( string key )
		{
			if( Localization.localizationHasBeenSet )
			{
				if( key != null )
				{
					SetText( Localization.Get( key ) );
				}
			}
		}
		public void SetText( string text )
		{
			Text textContent = GetComponentInChildren<Text>();
			if( textContent != null )
			{
				textContent.text = text;
			}
		}
	}
}
