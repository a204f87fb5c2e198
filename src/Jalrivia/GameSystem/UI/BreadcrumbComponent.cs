/*
 * Builds a breadcrumb badge when this object awakes: it loads the prefab from Resources, parents a
 * copy under this transform keeping its local layout, and registers it with the service under the
 * inspector-chosen type. The service must already be initialized.
 */
using UnityEngine;

using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
    internal class BreadcrumbComponent : BaseMonoBehaviour {

        public const string breadcrumbPrefabPath = "Prefabs/Breadcrumb/Breadcrumb";
        public BreadcrumbsService.CrumbType CrumbType;

        void Awake(){    
            GameObject breadcrumbPrefab = Resources.Load<GameObject>(breadcrumbPrefabPath);
            GameObject breadcrumbClone = MonoBehaviour.Instantiate(breadcrumbPrefab);

            breadcrumbClone.transform.SetParent(transform, false);

            BreadcrumbsService.Instance.Register(CrumbType, breadcrumbClone);
        }    
    }
}
