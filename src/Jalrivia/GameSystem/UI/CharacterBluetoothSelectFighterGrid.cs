/*
 * Fighter selection grid for Bluetooth play that lists the controller model's fighters and reports
 * the chosen one. Initialize(parent) must be called first, because the list is read through
 * Parent. Input is blocked while the list is rebuilt, and every frame each widget's effect follows
 * its selection.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.AbilityData;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
	public class CharacterBluetoothSelectFighterGrid : CharacterBuilderSelectFighterGrid
	{
		private BluetoothController Parent;
		public GameObject selectBlock;
		
		public void Initialize(BluetoothController parent)
		{
			Parent = parent;
			this.Initialize ();
		}
		
		public override void Initialize (ElementDefinition.ElementType elementFilter = ElementDefinition.ElementType.None)
		{
			// 選択できないようにブロック.
			selectBlock.SetActive(true);
			
			// キャラクターリストの取得.
			var widgets_data = new List<CharacterBuilderSelectFighterWidget.SelectFighterData> ();
			CharacterBuilderSelectFighterWidget.SelectFighterData select_item = null;
			foreach (FighterInfo fighterInfo in Parent.Model.GetFighterInfos())
			{
				// && binds before ||, so fighters that are not Unlockable are skipped under any
				// filter. With a filter set, fighters of another element are skipped too.
				if (elementFilter != ElementDefinition.ElementType.None && fighterInfo.FighterDefinition.Element != elementFilter || !fighterInfo.FighterDefinition.Unlockable)
				{
					continue;
				}
				
				var widget = new CharacterBuilderSelectFighterWidget.SelectFighterData {
					FighterInfo = fighterInfo
				};
				
				widgets_data.Add (widget);
			}
			
			// キャラクターリストを表示.
			this.RefreshList(
				widgets_data,
				new Action(() => {
				
					// 選択したキャラのフォーカス.
					if(select_item != null) SetSelectedItemFromObject(select_item);
					
					// 選択ブロック解除.
					selectBlock.SetActive(false);
				}),
				null);
		}
		
		public FighterInfo GetSelectedItemFighter()
		{
			foreach (var widget in GridItems)
			{
				if(widget.Selected.Value == true)
				{
					return widget.FighterInfo;
				}
			}
			
			// With no widget selected, the model's first fighter is returned as the default.
			var fighterInfos = Parent.Model.GetFighterInfos();
			return fighterInfos[0];
		}
		
		public bool IsSelectedItem()
		{
			foreach (var widget in GridItems)
			{
				if(widget.Selected.Value == true)
				{
					return true;
				}
			}
			
			return false;
		}
		
		
		private void Update()
		{
			foreach (var widget in GridItems)
			{
				// This runs every frame, so each effect tracks selection changes made anywhere.
				widget.FullFragmentVFX.SetActive(widget.Selected.Value);
			}
		}
	}
}
