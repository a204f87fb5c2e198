/*
 * Loading screen for Bluetooth mode that adds nothing to LoadingScreenView and takes all of its
 * behaviour from it.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;
using Jalrivia.Shared.EventSystem;

public class BluetoothLoadingView : LoadingScreenView {
}
