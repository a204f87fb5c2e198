/*
 * Records which screen opened the vault; the main menu is the default.
 */
using UnityEngine;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.Model
{
	public class VaultModel : BaseModel
	{
		public enum eCaller
		{
			MainMenu,
			DojoChallenge
		}
	
		public eCaller Caller = eCaller.MainMenu;
	}
}
