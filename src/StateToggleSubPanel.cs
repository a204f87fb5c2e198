/*
 * Base for sub panels that own an AnimatablePanel and have empty, overridable lifecycle hooks.
 */
using Jalrivia.Shared.Views.Components;

public class StateToggleSubPanel
{
	public AnimatablePanel Panel;

	public virtual void Initialize()
	{
		
	}

	public virtual void OnOpen()
	{
		
	}

	public virtual void OnClose()
	{
		
	}
}
