/*
 * Builds the debug settings list: each key-value pair from ElbeToApplicationInfoService becomes a
 * SettingsItemView under SettingsParent. The view also toggles the performance overlay and loads
 * the debug launcher scene.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

using Jalrivia.GameSystem.Profiling;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;

using UI.Services;

using BattleCore;
using BattleCore.BattleLog;

public class SettingsDebugView : BaseMonoBehaviour 
{
	public Jalrivia.GameSystem.UI.SettingsItemView SettingsItemPrefab;

	public Transform SettingsParent;
	public Button BackButton;
	public Toggle DisplayPerformanceInfoToggle;
	private bool DebugInitialized = false;

	public void InitializeDebugInfo()
	{
		// Runs once, and later calls return early, so the listed values are those of the first
		// call.
		if(DebugInitialized)
			return;

		DebugInitialized = true;
		// The inventory count is registered before the info is read so that it appears in the
		// list.
		ElbeToApplicationInfoService.Instance.RegisterDebugInfo("Inventory Count", FightingService.Instance.PlayerInfo.Inventory.Value.Size.ToString());
		var debugInfoKeyValuePairs = ElbeToApplicationInfoService.Instance.GetApplicationDebugInfo();
		foreach( var pair in debugInfoKeyValuePairs )
		{
			var item = Instantiate(SettingsItemPrefab);
			item.Initialize(pair.Key, pair.Value);
			item.transform.SetParent(SettingsParent, false);
		}
		
	}

	public void ChangePerformanceDataVisibility() 
	{
		Jalrivia.GameSystem.UI.UICanvas.Instance.SetPerformanceOverlay(DisplayPerformanceInfoToggle.isOn);
	}

    public void GoToDebugLauncher()
    {
        SceneLoaderService.Instance.LoadScene(SceneLoaderService.GameScenes.DebugLauncher, delegate { });
    }
}
