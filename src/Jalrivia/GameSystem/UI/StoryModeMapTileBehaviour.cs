/*
 * An animator state behaviour that forwards a chapter tile's state: on each update it fires a
 * trigger named after TileState when the tile flags a change, then clears the flag.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Base;
	using ZalviDor.Common;
	using UnityEngine;

	public class StoryModeMapTileBehaviour : StateMachineBehaviour
	{
		private ChapterGridItem mapTile;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Looks the tile up again each time a state is entered; update relies on this having
			// run.
			mapTile = animator.GetComponent<ChapterGridItem>();
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (mapTile.TileStateChanged)
			{
				animator.SetTrigger(mapTile.TileState.ToString());
				mapTile.TileStateChanged = false;
			}
		}
	}
}
