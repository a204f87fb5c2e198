/*
 * Main menu view holding scene references that MainMenuController drives: the live event carousel,
 * the featured fighter widgets, the 3D preview anchor with its camera distance, angle and offset,
 * and the panel info whose choreographer callback the controller sets. Initialize stores the
 * shared model and logs it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Chrono;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem.Model;

using DG.Tweening;

public class MainMenuView : Jalrivia.Shared.MVC.Views.BaseUIView
{
    public Vector3 CameraOffset;
    public Image FighterImage;
    public Jalrivia.GameSystem.UI.LiveEventCarousel LiveEventCarousel;

    public FighterPreview FighterPreviewPrefab;
    [Header("Fighter Preview")]
    public CharacterInfoWidget FeaturedFighterInfo;
    public CharacterInfoWidget FeaturedFighterExtraBox;
    public ThirdDimensionUIAnchorPoint ThreeDAnchorPoint;
    /// <summary>
    /// Read by MainMenuController when it creates the featured fighter preview, together with the
    /// angle and CameraOffset.
    /// </summary>
    public float CameraDistFromFighterPreview = 5f;
    public float CameraAngleOffForward = 90f;

    public PanelInfo PanelInfo;

    public MainMenuModel Model { get; private set; }

    public void Initialize(MainMenuModel model)
    {
        Model = model;
        D.Log(string.Format("Initialized {0}", Model.ToString()));
    }
	
	public void SetFighterImage(Sprite fighterImage)
	{
		FighterImage.sprite = fighterImage;
	}
}
