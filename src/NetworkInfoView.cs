/*
 * Displays network activity for NetworkInfoController, which passes in the shared model and calls
 * CommunicationStatusChanged as requests start and finish. The spinner is toggled in every build,
 * while the message text and background are toggled only in debug builds.
 */
using UnityEngine;
using UnityEngine.UI;


using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using FullInspector;

using Jalrivia.GameSystem.Model;


public class NetworkInfoView : BaseUIView
{
    // SERIALIZED MEMBERS
    [SerializeField]
    public RectTransform NetworkActiveSpinner;
    [SerializeField]
    public Text NetworkMessage;
    [SerializeField]
    public Image NetworkBackground;

    public NetworkInfoModel Model { get; private set; }

    public void Initialize(NetworkInfoModel model)
    {
        Model = model;
        D.Log(string.Format("Initialized {0}", Model.ToString())); 
    }

    public void CommunicationStatusChanged(bool isActive)
    {
        if (isActive == false)
        {
            NetworkActiveSpinner.gameObject.SetActiveSafe(false);

            // We should ALWAYS cancel any tweens on any object that we are disabling
            LeanTween.cancel(NetworkActiveSpinner.gameObject);

            // In non-debug builds, the message and background keep whatever state they already
            // had.
            if (Debug.isDebugBuild)
            {
                NetworkMessage.gameObject.SetActiveSafe(false);
                NetworkBackground.enabled = false;
            }
        }
        else
        {
            // Re-enables the spinner; any tween on it was cancelled when it was last hidden.
            NetworkActiveSpinner.gameObject.SetActiveSafe(true);

            if (Debug.isDebugBuild)
            {
                NetworkMessage.gameObject.SetActiveSafe(true);
                NetworkBackground.enabled = true;
            }
        }
    }
}
