/*
 * Base row for debug toggle lists: Awake wires SelectButton's click to send the ToggleName text to
 * OnToggled when one is set, and subclasses call base.Awake to keep it.
 */
using System;
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DebugToggleGroupItem : BaseMonoBehaviour
{
    public Button SelectButton;

    public Text ToggleName;

    public Action<string> OnToggled;

    protected virtual void Awake()
    {
        this.SelectButton.onClick.AddListener(() => { this.ToggleValueChanged(); });
    }

    private void ToggleValueChanged()
    {
        if (this.OnToggled != null)
        {
            this.OnToggled.Invoke(this.ToggleName.text);
        }
    }
}
