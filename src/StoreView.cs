/*
 * Drives the store screen's category tabs and item panel. Initialize stores the model and hooks
 * the item grid's refresh-complete callback to EnableToggles. When a grid refresh finishes, the
 * tabs become interactive again and the item panel shows. ToggleHightlight and ToggleText mark one
 * category tab as selected, through its toggle state and its label colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.UI;

/// <summary>
///  store view, contains the item grid, buttons, and money amount
/// </summary>
public class StoreView : BaseUIView
{
    public enum ItemCategory
    {
        /// <summary>
        /// Consumable has no tab of its own; it and None leave every tab unselected in
        /// ToggleHightlight and ToggleText.
        /// </summary>
        Feature = 0,
        Consumable = 1,
        Gem = 2,
        Pack = 3,
        Bundle = 4,
        None
    }
    // Container (item panel)
    public GameObject ItemPanel;

    // Grid
    public StoreItemGrid ItemGrid;

    [Header("Toggle")]
    public Color ToggleTextStartColor;
    public Color ToggleTextSelectedColor;

    // Texts
    public Text FeatureText;
    public Text GemsText;       
    public Text PacksText;      
    public Text BundleText;     

    // Toggles
    public Toggle FeatureToggle;
    public Toggle GemToggle;
    public Toggle PackToggle;
    public Toggle BundleToggle;

    // Packs Container Container
    [Header("Packs")]
    public GameObject PacksContainer;
    public VaultPackItemGrid VaultPackItemGrid;

    public StoreModel Model { get; private set; }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void Initialize(StoreModel model)
    {
        this.Model = model;
        D.Log(string.Format("Initialized {0}", this.Model.ToString()));

        // After this, every finished grid refresh re-enables the tabs and shows the item panel.
        ItemGrid.ListRefeshComplete = EnableToggles;
    }

    /// <summary>
    /// Enables or disables all toggles and the item panel. Lets tween animation of item panel
    /// finish before turning it back on.
    /// </summary>
    public void EnableToggles(bool enabled)
    {
        // disable toggles during transition
        this.GemToggle.enabled = enabled;
        // Setting enabled rather than isOn blocks interaction without changing which tab is
        // selected.
        this.PackToggle.enabled = enabled;
        this.BundleToggle.enabled = enabled;
        this.FeatureToggle.enabled = enabled;

        ItemPanel.SetActive(enabled);
    }

    /// <summary>
    /// Turns on the toggle of the given category and turns off the others.
    /// </summary>
    public void ToggleHightlight(ItemCategory category)
    {
        // Clearing all four first leaves at most one tab on afterwards. Each isOn change raises
        // that toggle's onValueChanged.
        this.GemToggle.isOn = false;
        this.PackToggle.isOn = false;
        this.BundleToggle.isOn = false;
        this.FeatureToggle.isOn = false;

        switch (category)
        {
            case ItemCategory.Feature:
                FeatureToggle.isOn = true;
                break;
            case ItemCategory.Pack:
                PackToggle.isOn = true;
                break;
            case ItemCategory.Gem:
                GemToggle.isOn = true;
                break;
            case ItemCategory.Bundle:
                BundleToggle.isOn = true;
                break;
            case ItemCategory.None:
                break;
        }        
    }    

    public void ToggleText(ItemCategory category)
    {
        // Resets every label to the start colour before colouring the chosen one, so the previous
        // selection does not stay highlighted.
        FeatureText.color = ToggleTextStartColor;
        GemsText.color = ToggleTextStartColor;
        PacksText.color = ToggleTextStartColor;
        BundleText.color = ToggleTextStartColor;

        switch (category)
        {
            case ItemCategory.Feature:
                FeatureText.color = ToggleTextSelectedColor;
                break;
            case ItemCategory.Pack:
                PacksText.color = ToggleTextSelectedColor;
                break;
            case ItemCategory.Gem:
                GemsText.color = ToggleTextSelectedColor;
                break;
            case ItemCategory.Bundle:
                BundleText.color = ToggleTextSelectedColor;
                break;
        }
    }
} // end class
