/*
 * Loads the CPU AI management, action and command tables and passes each to GameInfoInterface with
 * its length. It then passes tuning values copied from a CpuAIScriptableObject asset. BuildDB
 * reads the tables from JSON with Newtonsoft. LoadDummyData reads three TextAssets with
 * JsonUtility into wrapper classes and then sets IsDummyUse. Because that flag is static and never
 * cleared here, any later BuildDB call returns without replacing the dummy tables.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ZalviDor.BattleCore
{
    public class CpuAIInterface
    {

        /// <summary>
        /// Set by LoadDummyData after its own SetupDB call. It blocks every later SetupDB call.
        /// </summary>
        static bool IsDummyUse = false;

        /// <summary>
        /// データベースを
        /// つくる
        /// </summary>
        public static void BuildDB(string actionJson, string commandJson, string managementJson)
        {
            var commandData = JsonConvert.DeserializeObject<GameInfoInterface.CommandData[]>(commandJson);
            var actionData = JsonConvert.DeserializeObject<GameInfoInterface.ActionData[]>(actionJson);
            var managementData = JsonConvert.DeserializeObject<GameInfoInterface.CpuAIManagementData[]>(managementJson);

            SetupDB(managementData, actionData, commandData);
        }

        /// <summary>
        /// データベースを設定する
        /// </summary>
        static void SetupDB(GameInfoInterface.CpuAIManagementData[] managementDB, GameInfoInterface.ActionData[] actionDB, GameInfoInterface.CommandData[] commandDB)
        {
            // Keeps dummy tables in place once LoadDummyData has installed them.
            if (IsDummyUse) return;

            //　DBをセットする
            GameInfoInterface.CpuAI_SetupCpuAIManagementDB(managementDB, managementDB.Length);
            GameInfoInterface.CpuAI_SetupAcitonDB(actionDB, actionDB.Length);
            GameInfoInterface.CpuAI_SetupCommandDB(commandDB, commandDB.Length);

            // Loading this asset requires it to exist at this Resources path, since its fields are
            // read directly.
            var data = Resources.Load<CpuAIScriptableObject>("Common/cpuAI/Dummy/CpuAIScriptableObject");


            var info = new GameInfoInterface.CpuAIInfo();

            info.counter_card_delay_max = data.counter_card_delay_max;
            info.counter_card_delay_min = data.counter_card_delay_min;
            info.counter_right_back_percent = data.counter_right_back_percent;
            info.distance = data.distance;
            // Passed by ref after all four tuning fields are filled.
            GameInfoInterface.CpuAI_SetupCpuAIInfo(ref info);
        }


        /// <summary>
        /// 一旦UDID参考にしてないとかの条件で、DB作る（デバック用）
        /// </summary>
        public static void AnalyzeDB<T>(string text, System.Collections.Generic.List<T> dbList, string dbName)
        {
            // A plain substring test. Text without the name adds nothing, which leaves the list
            // empty.
            if (!text.Contains(dbName)) return;

            // JsonUtility fills the field whose name matches a top-level key. For example,
            // {"actionDB":[...]} fills ActionDB.actionDB.
            var db = JsonUtility.FromJson<T>(text);
            dbList.Add(db);
        }


        /// <summary>
        /// AIをロードして使用する
        /// </summary>
        public static void LoadDummyData()
        {
            var managementTxt = Resources.Load<TextAsset>("Common/cpuAI/Dummy/cpuAIManagementDB");
            var actionTxt = Resources.Load<TextAsset>("Common/cpuAI/Dummy/actionDB");
            var commandTxt = Resources.Load<TextAsset>("Common/cpuAI/Dummy/commandDB");

            //list
            var commandList = new System.Collections.Generic.List<CommandDB>();
            var actionList = new System.Collections.Generic.List<ActionDB>();
            var cpuAiList = new System.Collections.Generic.List<CpuAIManagementDB>();



            AnalyzeDB(managementTxt.text, cpuAiList, "cpuAIManagementDB");
            AnalyzeDB(actionTxt.text, actionList, "actionDB");
            AnalyzeDB(commandTxt.text, commandList, "commandDB");

            // Takes the first parsed entry of each list. If AnalyzeDB skipped a text, its list is
            // empty and indexing [0] throws.
            SetupDB(cpuAiList[0].cpuAIManagementDB, actionList[0].actionDB, commandList[0].commandDB);

            // Set only after SetupDB, because setting it first would make that SetupDB call return
            // immediately.
            IsDummyUse = true;
        }



        /// <summary>
        /// Serializable so that JsonUtility can populate the array fields of the derived wrappers.
        /// </summary>
        [System.Serializable]
        public class DBBase
        {
            /// <summary>
            /// Appends every element of myData to inList in array order and leaves existing entries
            /// in place.
            /// </summary>
            protected void ExportData<T>(T[] myData, System.Collections.Generic.List<T> inList)
            {
                for (int i = 0; i < myData.Length; i++)
                {
                    inList.Add(myData[i]);
                }
            }
        }

        [System.Serializable]
        public class CommandDB : DBBase
        {
            public GameInfoInterface.CommandData[] commandDB;

            /// <summary>
            /// 情報を書き出す
            /// </summary>
            public void ExportData(System.Collections.Generic.List<GameInfoInterface.CommandData> inList)
            {
                ExportData(commandDB, inList);
            }
        }

        [System.Serializable]
        public class ActionDB : DBBase
        {
            public GameInfoInterface.ActionData[] actionDB;

            /// <summary>
            /// 情報を書き出す
            /// </summary>
            public void ExportData(System.Collections.Generic.List<GameInfoInterface.ActionData> inList)
            {
                ExportData(actionDB, inList);
            }
        }

        [System.Serializable]
        public class CpuAIManagementDB : DBBase
        {
            public GameInfoInterface.CpuAIManagementData[] cpuAIManagementDB;

            /// <summary>
            /// 情報を書き出す
            /// </summary>
            public void ExportData(System.Collections.Generic.List<GameInfoInterface.CpuAIManagementData> inList)
            {
                ExportData(cpuAIManagementDB, inList);
            }
        }


    }
}
