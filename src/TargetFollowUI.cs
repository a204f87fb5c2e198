using UnityEngine;

/// <summary>
/// The UI doesnt render into the scene. Instead it renders to a "render texture" which is then projected onto a flat plane, right in front of the PC.
/// In order to emulate the 3D effect of a UI following a virtual world target, we need this component, which moves the UI to match the target scene position
/// This is positioned on the root of the UI prefab the is being projected into the scene. Its target is the flat plane in the scene, which follows the PC
/// </summary>
public class TargetFollowUI : MonoBehaviour
{
    private Transform mTrans;
    public bool IsVisible { get { return mIsVisible == 1; } }

    public bool DestroyWithTarget = true;

    public delegate void OnVisibilityChange(bool isVisible);
    public OnVisibilityChange OnChange;
    private int mIsVisible = -1;
    public Transform UITarget;


    public Camera GameCamera;
    public Camera UICamera;

    float DistanceFromCamera;


    void Awake()
    {
        mTrans = transform;
    }


    // Use this for initialization
    void Start()
    {
        if (UITarget)
        {
            // Depth is taken once from world z, so later camera moves do not change it.
            DistanceFromCamera = transform.position.z - GameCamera.transform.position.z;
            // Places the UI now so the first frame does not show it at its prefab position.
            LateUpdate();
        }
        else if (DestroyWithTarget)
        {
            Destroy(gameObject);
        }
        else
        {
            enabled = false;
        }
    }


    void LateUpdate()
    {
        if (UITarget && UICamera != null)
        {
            var screenPos = UICamera.WorldToViewportPoint(UITarget.position);
            // Viewport (0.5, 0.5) maps to the game view centre at that stored depth.
            screenPos.z = DistanceFromCamera;
            var newPos = GameCamera.ViewportToWorldPoint(screenPos);

            mTrans.position = newPos;
        }
        else if (DestroyWithTarget)
        {
            Destroy(gameObject);
        }
    }
}
