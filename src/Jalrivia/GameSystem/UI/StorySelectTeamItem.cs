/*
 * Adds nothing to CharacterInfoWidget; it is a separate component type.
 */
namespace Jalrivia.GameSystem.UI
{
	using UnityEngine;

	public class StorySelectTeamItem : CharacterInfoWidget
	{
	}
}
