// Stand-in for the Unity engine: WWW (old download class: HTTP via UnityWebRequest, files read from disk).
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_request;
        byte[] m_fileBytes;
        string m_fileError;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                m_request = UnityWebRequest.Get(url);
                m_request.Send();
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try { m_fileBytes = File.ReadAllBytes(path); }
            catch (Exception e) { m_fileError = e.Message; m_fileBytes = new byte[0]; }
        }

        public string url { get; }
        public bool isDone => m_request?.isDone ?? true;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// This jumps from 0 to 1 on completion, unlike Unity, which reports the fraction
        /// downloaded so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => !isDone ? null : m_request != null ? m_request.error : m_fileError;
        public byte[] bytes => !isDone ? new byte[0] : m_request != null ? m_request.downloadHandler.data ?? new byte[0] : m_fileBytes;
        public string text => Encoding.UTF8.GetString(bytes);
        public int bytesDownloaded => bytes.Length;

        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);

        public void Dispose() => m_request?.Dispose();
    }
}
