/*
 * Base for load controllers: Initialize stores this object's root GameObject and the given cgf
 * object in protected fields, and subclasses call it before doing anything else.
 */
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.TaskSystem;
using System.Collections.Generic;
using UnityEngine;

public class GameLoadControllerBase : BaseController
{
    protected GameObject gameController;
    protected GameObject cgfSystem;
    protected List<string> preloadPanelList;
    public virtual void Initialize(Task task, GameObject startup, GameObject cgf, bool debugInitialization, bool clydeDebugInitialization)
    {
        gameController = transform.root.gameObject;
        cgfSystem = cgf;
    }
}
