/*
 * Loading screen view with a progress bar and a step label, which BootController updates while
 * assets load.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Managers;

public class BootView : BaseUIView
{
	[SerializeField]
	public ProgressBar LoadingProgress;
	[SerializeField]
	public Text LoadingStepText;
	
	// 初期化.
	public void Initialize()
	{
		// プログレスバーを初期化.
		LoadingProgress.Foreground.fillAmount = 0;
		LoadingProgress.CurrentValueText.text = "0 %"; 
	}
	
	// ローディングステップ名のUIを更新.
	public void SetLoadingStepNameText(string step_name)
	{
		// A null name keeps the previous label.
		if(step_name != null) LoadingStepText.text = step_name;
	}
	
	// プログレスバーを更新.
	public void ProgressBarUpdate(int total_value, int remain_value)
	{
		Image inner_bar = LoadingProgress.Foreground;
		
		if(inner_bar == null) { D.Log("inner_bar instance not found."); return; }
		
		// A zero or negative total leaves the bar unchanged. Otherwise the fill is 1 minus
		// remain/total: total 4 and remain 1 give 0.75, shown as "75 %".
		if(total_value > 0)
		{
			float remain_ratio = (float)remain_value / (float)total_value;
			inner_bar.fillAmount = 1f - remain_ratio;
			LoadingProgress.CurrentValueText.text = string.Format("{0:0} %", ((int)(inner_bar.fillAmount*100f)).ToString());
		}
	}
}
