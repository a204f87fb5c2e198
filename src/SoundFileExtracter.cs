using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// A yield instruction that keeps a coroutine suspended until DelegateCallback is invoked as an
/// AsyncCallback, then keeps the IAsyncResult for the caller to inspect after resuming.
/// </summary>
public class YieldInstructionDelegateCall : CustomYieldInstruction
{
    public IAsyncResult m_result = null;
    /// <summary>
    /// Starts false and is never reset, so each instance can wait for exactly one asynchronous
    /// call.
    /// </summary>
    private bool m_bComplete;
    public override bool keepWaiting {
        get {
            return !m_bComplete;
        }
    }
    /// <summary>
    /// Passed to FileStream.BeginWrite as the completion callback; the coroutine resumes on a later
    /// frame, when Unity next reads keepWaiting and sees the flag set.
    /// </summary>
    public void DelegateCallback(IAsyncResult result)
    {
        m_bComplete = true;
        m_result = result;
    }
}

public class SoundFileExtracter : MonoBehaviour
{
    /// <summary>
    /// Raised once, after the loop has visited every file, whether or not any file failed.
    /// </summary>
    private bool m_bComplete = false;
    private bool m_bError = false;

    public bool IsComplete()
    {
        return m_bComplete;
    }
    /// <summary>
    /// Can become true partway through the run and is never cleared, so it reports whether any file
    /// failed.
    /// </summary>
    public bool IsError()
    {
        return m_bError;
    }

    private void Start()
    {
        // Extraction starts automatically and spans many frames, so callers learn the outcome only
        // through IsComplete and IsError.
        StartCoroutine(ExtractObbData());
    }

    private IEnumerator ExtractObbData()
    {
        // Each name serves as both the source path under streamingAssetsPath and the destination
        // path under persistentDataPath, and files are processed in this order.
        string[] arrayFile = {
  "CommonSE.acb"
, "TF_sound_v1.acf"
, "rm_Bgm_charasele.acb"
, "rm_Bgm_customize.acb"
, "rm_Bgm_menu.acb"
, "rm_Bgm_shop.acb"
, "rm_Bgm_tutorial.acb"
, "rm_Stg_stg01.acb"
, "rm_Stg_stg02.acb"
, "rm_Stg_stg03.acb"
, "rm_Stg_stg04.acb"
, "rm_Stg_stg05.acb"
, "rm_Stg_stg06.acb"
, "rm_Stg_stg07.acb"
, "rm_Stg_stg08.acb"
, "rm_Stg_stg09.acb"
, "se_Aly_Basic.acb"
, "se_Btl_Battle.acb"
, "se_Chr_202.acb"
, "se_Chr_203.acb"
, "se_Chr_204.acb"
, "se_Chr_205.acb"
, "se_Chr_206.acb"
, "se_Chr_207.acb"
, "se_Chr_208.acb"
, "se_Chr_209.acb"
, "se_Chr_210.acb"
, "se_Chr_211.acb"
, "se_Chr_212.acb"
, "se_Chr_213.acb"
, "se_Chr_214.acb"
, "se_Chr_215.acb"
, "se_Chr_216.acb"
, "se_Chr_217.acb"
, "se_Chr_218.acb"
, "se_Chr_301.acb"
, "se_Chr_302.acb"
, "se_Chr_401.acb"
, "se_Chr_402.acb"
, "se_Chr_403.acb"
, "se_Chr_404.acb"
, "se_Chr_501.acb"
, "se_Chr_502.acb"
, "se_Chr_503.acb"
, "se_Chr_504.acb"
, "se_Chr_505.acb"
, "se_Chr_506.acb"
, "se_Chr_507.acb"
, "se_Chr_508.acb"
, "se_Chr_509.acb"
, "se_Chr_510.acb"
, "se_Chr_511.acb"
, "se_Sys_vo.acb"
, "rm_Bgm_charasele.awb"
, "rm_Bgm_customize.awb"
, "rm_Bgm_menu.awb"
, "rm_Bgm_shop.awb"
, "rm_Bgm_tutorial.awb"
, "rm_Stg_stg01.awb"
, "rm_Stg_stg02.awb"
, "rm_Stg_stg03.awb"
, "rm_Stg_stg04.awb"
, "rm_Stg_stg05.awb"
, "rm_Stg_stg06.awb"
, "rm_Stg_stg07.awb"
, "rm_Stg_stg08.awb"
, "rm_Stg_stg09.awb"
, "se_Btl_Battle2.dat"
        };

        foreach (var file in arrayFile) {
            // Read through WWW, which can reach streamingAssetsPath on platforms where it is not a
            // plain folder on disk.
            var uri = Application.streamingAssetsPath + "/" + file;
            var output = Application.persistentDataPath + "/" + file;
            WWW request = new WWW(uri);
            // Suspends the coroutine until the request has finished.
            yield return request;
            if (request.bytesDownloaded == 0) {
                // WWW.erroが取れる限りはシステム等に問題が発生し
                // 同期したらならない。可能であればデータ再DL
                Debug.LogWarning("CRI file extract failed: " + request.error);
                m_bError = true;
            } else {
                // Only the length is compared: if the source has 1,000 bytes and the existing file
                // also has 1,000 bytes, the copy is skipped even when the contents differ.
                if (File.Exists(output)) {   // 本来書いたらならない
                    bool bResult = false;
                    try {
                        // If opening throws, bResult stays false and the existing file is
                        // overwritten below.
                        var fsExisted = new FileStream(output, FileMode.Open);
                        if(request.bytesDownloaded == fsExisted.Length) {
                            bResult = true;
                        }
                        fsExisted.Close();
                        fsExisted.Dispose();
                    } catch (System.Exception e) {
                        Debug.LogError("Error: CRI existed file open failed");
                        Debug.LogError("Exception: " + e.Message);
                    }

                    if (bResult) {  // 出力先に同じサイズのファイルが取れた場合はスキップ
                        Debug.Log("CRI file output skipped:" + output);
                        continue;
                    }
                }

                Debug.Log("CRI file output start:" + uri);
                FileStream fsExtract = null;
                IAsyncResult ar = null;
                // A new instance is needed for each file because its completion flag is never
                // reset.
                YieldInstructionDelegateCall call = new YieldInstructionDelegateCall();
                try
                {
                    // FileMode.Create truncates any existing file, so a destination of the wrong
                    // size is fully replaced.
                    fsExtract = new FileStream(output, FileMode.Create);
                    ar = fsExtract.BeginWrite(request.bytes, 0, request.bytesDownloaded,
                        new AsyncCallback(call.DelegateCallback), null);
                }
                catch (System.Exception e)
                {
                    // If creating the stream or starting the write throws, the stream is closed
                    // when it exists and the loop moves to the next file without waiting.
                    Debug.LogError("Exception: " + e.Message);
                    m_bError = true;
                    if (fsExtract != null)
                    {
                        fsExtract.Close();
                        fsExtract.Dispose();
                    }
                    continue;
                }

                // Waits for the write callback rather than blocking the main thread in EndWrite.
                yield return call;

                try
                {
                    // EndWrite rethrows any error from the asynchronous write; it is logged and
                    // flagged, and the stream is still closed below.
                    fsExtract.EndWrite(ar);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Exception: " + e.Message);
                    m_bError = true;
                }
                fsExtract.Close();
                fsExtract.Dispose();

                // Success is logged only when the destination exists and the callback's result
                // reports completion; any other outcome sets the error flag.
                if (File.Exists(output) && call.m_result.IsCompleted)
                {
                    Debug.Log("CRI file output success:" + output + " size:" + request.bytesDownloaded);
                }
                else
                {
                    Debug.LogWarning("CRI file output failed:" + output);
                    m_bError = true;
                }
            };
        }
        // Set regardless of errors, once every file has been handled.
        m_bComplete = true;
    }
}
