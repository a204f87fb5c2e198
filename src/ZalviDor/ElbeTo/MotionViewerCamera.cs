using UnityEngine;

namespace ZalviDor.ElbeTo
{
	public class MotionViewerCamera : MonoBehaviour {
	}
}
