/*
 * Serializable asset holding a list of entries, each pairing a Scene string with a BGMName string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BGMAssignTable :ScriptableObject
{
    [Serializable]
    public struct stMusicAssignData
    {
        public string Scene;
        public string BGMName;
    }

    [SerializeField]
    public List<BGMAssignTable.stMusicAssignData> listMusicAssign;
}
