/*
 * Holds the builder screen state that the controller and the view share. Every write to
 * BuilderState raises BuilderStateChanged, even when the value does not change, and the controller
 * relies on this to replay the current state.
 */
namespace Jalrivia.GameSystem.Model
{
	using System;

	public class CharacterBuilderModel : BaseModel
	{
		public bool ActivatedOnce = false;

		public PlayerInfo PlayerInfo { get; set; }
		public FighterInfo ActiveFighter { get; set; }
		
		public CharacterBuilderModel.eBuilderState BuilderState
		{
			get
			{
				return this.builderState;
			}
			set
			{
				this.builderState = value;
				if (this.BuilderStateChanged != null) this.BuilderStateChanged(this.BuilderState);
			}
		}

		public bool Initialized { get; set; }
		
		public event Action<CharacterBuilderModel.eBuilderState> BuilderStateChanged;

		/// <summary>
		/// A new model starts on the fighter grid.
		/// </summary>
		private CharacterBuilderModel.eBuilderState builderState = CharacterBuilderModel.eBuilderState.SelectFighterGrid;
		
		
		public enum eBuilderState
		{
			DeckBuilder,
			MasteryTree,
			SelectFighterGrid,
			CharacterInfoHub,
			/// <summary>
			/// NumBuilderStates comes after the four panel states, so its value 4 equals their
			/// count.
			/// </summary>
			NumBuilderStates,
		}
	}
}
