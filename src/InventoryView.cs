/*
 * Inventory window view that keeps a list of grids, each tagged with an inventory type, and passes
 * calls on to them. ActivateGrid records the chosen type and shows only the matching grids.
 * RefreshGrids and UpdateGrids forward to every grid in list order, and Get finds a grid by type.
 */
using Jalrivia.Shared.MVC.Views;
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// View for the inventory window.
/// </summary>
public class InventoryView
    : BaseUIView
{
    public InventoryModel Model { get; private set; }

    public List<Jalrivia.GameSystem.UI.InventoryGrid> Grids;

    public InventoryModel.InventoryType ActiveGridType { get; private set; }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void Initialize(InventoryModel model)
    {
        Model = model;
    }

    public void ActivateGrid(InventoryModel.InventoryType inventoryType)
    {
        ActiveGridType = inventoryType;
        // A grid whose type matches is activated and every other grid is deactivated, so two grids
        // of the same type would both show.
        for (int i = 0; i < Grids.Count; ++i)
        {
            Grids[i].Activate(Grids[i].InventoryType == inventoryType);
        }
    }

    public void RefreshGrids(Jalrivia.GameSystem.PlayerInfo playerInfo, Action onRefreshed)
    {
       for (int i = 0; i < Grids.Count; ++i)
        {
            Grids[i].Refresh(playerInfo, onRefreshed);
        }
    }
    
    public void UpdateGrids()
    {
        for(int i = 0; i < Grids.Count; ++i)
        {
            Grids[i].UpdateGrid();
        }
    }

    /// <summary>
    /// Returns the first grid in list order with the given type, or null when none matches;
    /// InventoryController uses this to reach the container grid.
    /// </summary>
    public Jalrivia.GameSystem.UI.InventoryGrid Get(InventoryModel.InventoryType inventoryType)
    {
        for(int i= 0; i < Grids.Count; ++i)
        {
            if (Grids[i].InventoryType == inventoryType)
                return Grids[i];
        }

        return null;
    }
}
