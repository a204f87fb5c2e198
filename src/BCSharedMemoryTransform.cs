/*
 * Copies a BattleCore Transform out of the reserved shared-memory block.
 */
using UnityEngine;
using ZalviDor.ElbeTo;

using ZalviDor.BattleCore;

using System.Runtime.InteropServices;

public class BCSharedMemoryTransform : BCSharedMemory
{
	public BCSharedMemoryTransform()
	{

	}
	public void GetVector( ref ZalviDor.BattleCore.Transform transform )
	{
		if( IsValid() == false )
			return;

		// When the block is invalid, the caller's value stays unchanged.
		transform = (ZalviDor.BattleCore.Transform)Marshal.PtrToStructure( m_pMemory, typeof( ZalviDor.BattleCore.Transform ) );
	}

}
