/*
 * Plays one cue on start through the CriAtomSource on a scene object named CriAtom, and plays
 * nothing if no such object is found.
 */
using UnityEngine;

namespace ZalviDor.Common
{
    public class OneshotSoundPlay : MonoBehaviour
    {
        // キューシート名
        [SerializeField]
        private string CueSheetName = null;
        // キュー名
        [SerializeField]
        private string CueName = null;

        private void Start()
        {
            GameObject atom = GameObject.Find("CriAtom");
            if (atom == null)
            {
                return;
            }

            CriAtomSource criAtomSource = atom.GetComponent<CriAtomSource>();
            // The cue sheet is set on the shared source before Play, so CueName is looked up in
            // that sheet.
            criAtomSource.cueSheet = CueSheetName;
            criAtomSource.Play(CueName);
        }
    }
}
