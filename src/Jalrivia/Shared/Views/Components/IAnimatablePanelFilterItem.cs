namespace Jalrivia.Shared.Views.Components
{
	/// <summary>
	/// A panel switched by an AnimatablePanelFilter: Animate(state) shows it when state equals its
	/// FilterType and hides it otherwise.
	/// </summary>
	public interface IAnimatablePanelFilterItem
	{
		int FilterType { get; set; }
		AnimatablePanel AnimatablePanel { get; set; }
		void InitializeItem();
		void Animate(int state);
	}
}
