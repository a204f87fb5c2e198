// Stand-in for the backend service's client SDK: hands the answers to the game at a later engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab.Internal
{
    /// <summary>
    /// A hidden object whose Update calls the callbacks posted in an earlier frame, in order, as
    /// the SDK's network behaviour would. When the engine is reset the object goes with it, and
    /// callbacks still waiting from before are dropped with it.
    /// </summary>
    public class PlayFabCallbackRunner : MonoBehaviour
    {
        private static PlayFabCallbackRunner instance;
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        public static void Post(Action callback)
        {
            if (instance == null)
            {
                pending.Clear();
                var go = new GameObject("PlayFabCallbackRunner");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayFabCallbackRunner>();
            }
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
        }

        private void Update()
        {
            while (pending.Count > 0 && pending[0].Key < Time.frameCount)
            {
                var callback = pending[0].Value;
                pending.RemoveAt(0);
                try { callback(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
