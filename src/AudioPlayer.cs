using UnityEngine;

// オーディオプレイヤー
// ver 1.0.0

public class AudioPlayer : MonoBehaviour {

}
