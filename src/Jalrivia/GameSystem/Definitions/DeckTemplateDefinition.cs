/*
 * Holds a deck template built from a DeckTemplate_DAL row, gathering its nine card columns into
 * one list.
 */
using System.Collections.Generic;


using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
	public class DeckTemplateDefinition
	{
        public int Id;
		public string Name;
        public int FighterId;
        public List<int> CardIds;
        
		public DeckTemplateDefinition(DeckTemplate_DAL dal)
		{
            Id = dal._id;
			Name = dal.name;
			FighterId = dal.fighterId;
			// Always holds nine entries, in column order card1 to card9. Each instance gets its
			// own list.
			CardIds = new List<int>{dal.card1, dal.card2, dal.card3, dal.card4, dal.card5, dal.card6, dal.card7 , dal.card8, dal.card9};
        }
	}
}
