/*
 * Filters a model file-name list set in the inspector by character id, returning either the bare
 * names or paths under the project's data folder.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelListup : MonoBehaviour
{
    [SerializeField] List<string> listModelFiles;

    void Start()
    {
        if ( listModelFiles == null )
        {
            listModelFiles = new List<string>();
        }
    }

    public List<string> GetVariationFilePath(string character_id)
    {
        List<string> fileName = new List<string>();

        foreach (string file in listModelFiles)
        {
            // The match is a substring test on "Char_" + id + "_". Id 1 matches "Char_1_a" but not
            // "Char_12_a", and the text can appear anywhere in the name.
            if (file.Contains("Char_" + character_id + "_"))
            {
                fileName.Add(Application.dataPath + "/ElbeTo/BundleData/Char/" + file);
            }
        }
        return fileName;
    }

    public List<string> GetVariationFileName(string character_id)
    {
        List<string> fileName = new List<string>();

        foreach (string file in listModelFiles)
        {
            if (file.Contains("Char_" + character_id + "_"))
            {
                fileName.Add(file);
            }
        }
        return fileName;
    }
}
