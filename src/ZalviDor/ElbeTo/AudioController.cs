/*
 * A MonoBehaviour whose only member is a private static boolean flag.
 */
using UnityEngine;

namespace ZalviDor.ElbeTo{
    public class AudioController : MonoBehaviour {
        static bool bAndroidPlayerInitialized = false;
    }
}
