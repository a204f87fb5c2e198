using UnityEngine;

using UnityEngine.UI;

namespace ZalviDor.ElbeTo
{
	public class MotionViewer : MonoBehaviour {
	}
}
