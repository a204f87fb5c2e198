/*
 * Places 3D objects, rendered by a separate camera under a scene root, so that they line up with
 * anchor points laid out in the 2D UI. The UI camera is found by name in Awake, and Initialize
 * must then supply the root whose camera renders the 3D objects. CreateObject instantiates objects
 * from prefabs, but only registered objects are updated each frame and moved when their anchor
 * moves. AssignAnchorPoint links an object and an anchor both ways and moves the object to the
 * anchor at once.
 */
using Jalrivia.Shared.Base;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.GameSystem.UI;


namespace Jalrivia.GameSystem.UI{

	public class ThirdDimensionUIService : BaseMonoBehaviour
	{

		private static ThirdDimensionUIService instance;

		public static ThirdDimensionUIService Instance {
			get {
				if (instance == null) {
					instance = ServiceLocator.Get<ThirdDimensionUIService> ();
				}

				return instance;
			}
		}

		public GameObject ThirdDimensionUIPrefab;
		public GameObject ThirdDimensionRoot { get; private set; }

		public Camera UITwoDCamera { get; set; }
		public Camera ThirdDimensionCamera { get; set; }

		private float defaultZDistance = 10;


		private List<IThirdDimensionUIObject> thirdDimensionObjects = new List<IThirdDimensionUIObject> ();

		#region Unity Messages

		void Awake()
		{
			// GameObject.Find returns null when no GameObject named UICamera exists, and
			// GetComponent then throws a NullReferenceException.
			UITwoDCamera = GameObject.Find ("UICamera").GetComponent<Camera> ();

		}

		void Update()
		{
			// Each registered object updates itself once per frame, in registration order.
			for (int i = 0; i < thirdDimensionObjects.Count; i++) {
				thirdDimensionObjects [i].UpdateObject();
			}
		}

		override protected void OnDestroy()
		{
			base.OnDestroy ();
			thirdDimensionObjects.Clear ();
		}

		#endregion

		#region TransformCalculation

		public void OnAnchorUpdated(ThirdDimensionUIAnchorPoint anchorPoint) {
			if (UITwoDCamera == null || ThirdDimensionCamera == null || anchorPoint == null) {
				return;
			}
			// The viewport point holds x and y as fractions of the UI camera's view and z as the
			// anchor's distance from the UI camera. ViewportToWorldPoint reuses that z as a
			// distance in front of the 3D camera. Example: an anchor at the centre of the UI view,
			// 10 units from the UI camera, maps to the point 10 units straight ahead of the 3D
			// camera.
			Vector3 worldVect = UITwoDCamera.WorldToViewportPoint (anchorPoint.transform.position);
			Vector3 threeDPos = ThirdDimensionCamera.ViewportToWorldPoint (worldVect);
			for (int i = 0; i < thirdDimensionObjects.Count; i++) {
				// Entries whose GameObject has been destroyed are skipped but not removed.
				if (thirdDimensionObjects [i] == null || thirdDimensionObjects [i].GameObject == null) {
					continue;
				}
				if (thirdDimensionObjects [i].AnchorPoint == anchorPoint) {
					thirdDimensionObjects [i].SetPosition (threeDPos, ThirdDimensionCamera);
				}
			}
		}

		#endregion
	
		#region 3DObjectLogic


		/// <summary>
		/// Call to move this service from one place to another. EX: ScreenOne -> ScreenTwo
		/// </summary>
		/// <param name="thirdDimensionRoot">Third dimension root.</param>
		public void Initialize(GameObject thirdDimensionRoot)
		{
			ThirdDimensionRoot = thirdDimensionRoot;
            // CreateObject and OnAnchorUpdated use this camera, so Initialize must run before
            // them. It is the first Camera found on the root or its children.
            ThirdDimensionCamera = ThirdDimensionRoot.GetComponentInChildren<Camera>();
		}



		public IThirdDimensionUIObject CreateObject(GameObject threeDObjectPrefab, ThirdDimensionUIAnchorPoint anchorPoint) {
			GameObject _gameObject = Instantiate(threeDObjectPrefab) as GameObject;
			_gameObject.transform.SetParent(ThirdDimensionRoot.transform, false);
			IThirdDimensionUIObject objectInstance = _gameObject.GetComponent<IThirdDimensionUIObject>();
			// The object starts defaultZDistance (10) units ahead of the 3D camera plus its own
			// offset. It faces the way the camera does, turned by the anchor's Euler rotation. The
			// object is not registered here, so the caller still has to call RegisterObject.
			_gameObject.transform.position = ThirdDimensionCamera.transform.position + ThirdDimensionCamera.transform.forward * defaultZDistance + objectInstance.GetCameraOffset();
			_gameObject.transform.rotation = ThirdDimensionCamera.transform.rotation * Quaternion.Euler(anchorPoint.EulerRotation);

			return objectInstance;
		}

		public void RegisterObject(IThirdDimensionUIObject newObject) {
			thirdDimensionObjects.Add (newObject);
			// OnCameraSet is called only after the object has joined the list.
			newObject.OnCameraSet ();
		}

		public void UnRegisterObject(IThirdDimensionUIObject toRemove) {
			thirdDimensionObjects.Remove (toRemove);
		}

		public void DestroyObject(IThirdDimensionUIObject threeDObjectInstance) {
			// The object is unregistered before it is destroyed, so Update and OnAnchorUpdated
			// stop reaching it.
			thirdDimensionObjects.Remove (threeDObjectInstance);
			Destroy (threeDObjectInstance.GameObject);
		}
		public void AssignAnchorPoint(IThirdDimensionUIObject threeDObjectInstance, ThirdDimensionUIAnchorPoint anchorPoint) {
			if (anchorPoint != null) {
				// The anchor is stored on the object before OnAnchorUpdated runs, because that
				// method moves only registered objects whose AnchorPoint matches. A null anchor
				// changes nothing.
				threeDObjectInstance.AnchorPoint = anchorPoint;
				OnAnchorUpdated (anchorPoint);
				anchorPoint.ThirdDimensionObject = threeDObjectInstance;
			}
		}

		#endregion
	}	
}
