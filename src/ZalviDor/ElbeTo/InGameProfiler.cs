/*
 * Deactivates its own GameObject on Start, so it stays hidden.
 */
using UnityEngine.EventSystems;

namespace ZalviDor.ElbeTo
{
	public class InGameProfiler : UIBehaviour
	{
		protected override void Start()
		{
			base.Start();
			base.gameObject.SetActive(false);
		}
	}
}
