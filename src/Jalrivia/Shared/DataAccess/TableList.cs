using System;
using System.Collections.Generic;

namespace Jalrivia.Shared.DataAccess
{
    /*! \brief TableEntry_DAL encapsulates a DAL (Data Acquisition Layer) table entry from the BERE1, including a file name, sha256 checksum, and path. */
    [Serializable]
    public class TableEntry_DAL
    {
        public string name;
        public string sha256;
        public string path;
    }

    /*! \brief TableList_DAL encapsulates a table list from the BERE1 including a master sha256 checksum and a list of TableEntry_DALs. */
    [Serializable]
    public class TableList_DAL
    {
        public string sha256 { get; set; }
        public List<TableEntry_DAL> tables { get; set; }

        /*! \brief Returns the sha256 version (checksum) for a given table resource name based on the JSON deserialization from the BERE1 data list. */
        public string VersionForTable(String resourceName)
        {
            // Names match exactly and case-sensitively; the first matching entry wins.
            foreach (TableEntry_DAL tableEntry in tables)
            {
                if (tableEntry.name == resourceName)
                {
                    return tableEntry.sha256.ToLower();
                }
            }
            // An unknown name returns the list-wide checksum instead. Both paths return the
            // checksum lowercased.
            D.Error("Unknown table in VersionForTable: " + resourceName);
            return sha256.ToLower();// return the overall hash to force the player to get it.
        }
    }
}
