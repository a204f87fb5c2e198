/*
 * Holds the attacker list for a fight behind a lock. SetAttackers is ignored while locked.
 * SetAttackersAndLock stores the list with a guid and copies each attacker's attack info onto the
 * player fighter sharing its InstanceId. ClearAttackers unlocks.
 */
using System;
using System.Collections.Generic;
using static ZalviDor.Common.BattleContext;

namespace Jalrivia.GameSystem
{
    public class AttackerInfo
    {
		public AttackerInfo()
		{
			Locked = false;
			Guid = null;
		}

		public string Guid { get; private set; }
		
		public List<FighterInfo> Attackers { get; private set; }

        public bool Locked { get; private set; }

        public void SetAttackers( List<FighterInfo> attackers )
        {
            if( !Locked )
            {
                Attackers = attackers;
            }
        }

        public void SetAttackersAndLock( List<FighterInfo> attackers, FightOrigin mode, List<FighterInfo> playerFighters, string guid )
        {
            Locked  = true;
			Guid	= guid;

            foreach( FighterInfo attacker in attackers )
            {
                // Attackers without a matching player fighter are skipped here but still stored
                // below.
                FighterInfo playerFighter = playerFighters.Find( ( fighter ) => fighter.InstanceId == attacker.InstanceId );

                if( playerFighter != null )
                {
                    playerFighter.ApplyAttackInfo( mode, attacker );
                }
            }

            Attackers = attackers;
        }

        public void ClearAttackers()
        {
            // Guid is left as it was.
            Attackers	= null;
            Locked	    = false;
        }
    }
}
