/*
 * Debug view that only stores the model its controller passes in and logs that it was initialized.
 */
using UnityEngine;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.GameSystem.Model;

public class InGameDebugUIView : BaseUIView
{
    #region Properties

    public InGameDebugUIModel Model { get; private set; }

    #endregion


    public void Initialize(InGameDebugUIModel model)
    {
        Model = model;
        D.Log(string.Format("Initialized {0}", Model.ToString()));
    }
}
