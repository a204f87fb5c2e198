/*
 * Holds a lock on an engine shared-memory block named by uid. ReserveMemory locks the block and
 * keeps its pointer, IsValid needs both uid and pointer set, and Release unlocks the block once.
 * Dispose or the finalizer releases at most once.
 */
using System;
using UnityEngine;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
	public class BCSharedMemory : IDisposable
	{
		public const int BCSHAREDMEM_UID_INVALID = -1;

    private Boolean m_bDisposed = false;

		protected int m_uid = BCSHAREDMEM_UID_INVALID;

		protected IntPtr m_pMemory = IntPtr.Zero;

		public BCSharedMemory ()
		{
		}

    ~BCSharedMemory()
    {
      Dispose_Internal(false);
    }

    public void Dispose()
    {
      Dispose_Internal(true);
      GC.SuppressFinalize(this);
    }
    protected virtual void Dispose_Internal(Boolean bDisposeExplicitly)
    {
      if (!m_bDisposed)
      {
        Release();
        if (bDisposeExplicitly)
        {
        }
        m_bDisposed = true;
      }
    }
		public bool IsValid()
		{
			if (m_uid != BCSHAREDMEM_UID_INVALID && m_pMemory != IntPtr.Zero) {
				return true;
			}
			return false;
		}
		
		public bool ReserveMemory (int uid)
		{
			// On failure the pointer is zero, but m_uid keeps any earlier value.
			m_pMemory = Engine.LockSharedMemory (uid);
			if (m_pMemory == IntPtr.Zero) {
				Debug.LogError ("SharedMemory get failed");
				return false;
			}
			m_uid = uid;
			return true;
		}

		public void Release()
		{
			if (m_uid != BCSHAREDMEM_UID_INVALID) {
				int uid = m_uid;
				// The fields are cleared before unlocking, so a repeated Release does nothing.
				m_uid = BCSHAREDMEM_UID_INVALID;
				m_pMemory = IntPtr.Zero;
				Engine.UnlockSharedMemory (uid);
			}
		}
	}
}
