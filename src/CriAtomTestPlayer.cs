using UnityEngine;

/// <summary>
/// 再生テスト用のサンプル
/// </summary>
public class CriAtomTestPlayer : MonoBehaviour
{
}
