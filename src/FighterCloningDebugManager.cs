/*
 * On Awake, initializes key-value storage under the app's persistent data path, then ensures a
 * FighterCloningService component exists on this object and registers it with the ServiceLocator.
 */
using ZalviDor.GameSystem.FighterCloning;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Storage;
using UnityEngine;

public class FighterCloningDebugManager : MonoBehaviour
{
    private void Awake()
    {
        InitLocalPersistence();
        FighterCloningService service = gameObject.GetOrAddComponent<FighterCloningService>();
        ServiceLocator.Add<FighterCloningService>(service);
    }

    private void InitLocalPersistence()
    {
        // A storage failure is logged by message only and does not stop the service registration
        // that follows in Awake.
        try
        {
            KeyValueStorage.Init(Application.persistentDataPath);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
}
