/*
 * Holds one fighter row, covering display names, costume, rarity, start health, masteries
 * template, portraits, element, description and damage tuning, and wraps it in a
 * FighterDefinition. Both Id methods return _id, not inGameId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
	[Serializable]
	public class Fighter_DAL : DALObject
	{
		public string GOOGLEFU_ID;
		public int _id;
		public string name;
		public string displayNameShort;
		public string displayNameLong;
		public int inGameId;
		public int costumeId;
		public int rarity;
		public int startHealth;
		public int masteriesTemplateId;
		public string smallPortraitName;
		public string fullPortraitName;
		public string elementType;
		public int fighterStat2;
		public int fighterStat3;
		public string unlockable;
		public string description;
		/// <summary>
		/// The short- and long-range tap combos are float lists, one entry per element, so a
		/// combo's length is simply its list length.
		/// </summary>
		public List<float> shortRangeTapCombo;
		public List<float> longRangeTapCombo;
		/// <summary>
		/// Hold damage, rage art damage and the rage art trigger threshold are single floats,
		/// unlike the combo lists above.
		/// </summary>
		public float holdDamage;
		public float rageArtDamage;
		public float rageArtTriggerThreshold;

		#region implemented members of DALObject

		object DALObject.Instantiate ()
		{
			return Instantiate ();
		}

		/// <summary>
		/// The interface returns the boxed integer _id.
		/// </summary>
		object DALObject.Id()
		{
			return _id;
		}

		#endregion

		public int Id()
		{
			return _id;
		}

		public FighterDefinition Instantiate()
		{
			return new FighterDefinition (this);
		}
	}
}
