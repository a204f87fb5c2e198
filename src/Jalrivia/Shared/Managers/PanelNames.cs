namespace Jalrivia.Shared.Managers
{
	/// <summary>
	/// Names of panels shown through ViewManager by code of the shared layer.
	/// </summary>
	public static class PanelNames
	{
		public const string PMAINMENU = "pMainMenu";
		public const string PMAP = "pMap";
		public const string PACCOUNTINFO = "pAccountInfo";
		public const string PTRANSITIONPANEL = "pTransitionPanel";
	}
}
