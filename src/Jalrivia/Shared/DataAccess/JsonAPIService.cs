using System;
using System.Collections.Generic;
using Jalrivia.Shared.DataAccess.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.TaskSystem;
using Newtonsoft.Json;
using UnityEngine;

namespace Jalrivia.Shared.DataAccess
{
    /// <summary>
    /// Loads the data tables (JSON arrays of DAL rows) into maps and broadcasts
    /// "LoadComplete:Metadata" once all are in. LocalOnly reads the data files that ship with the
    /// game and asks nothing. OnlineIfAvailable first asks the index endpoint for the table list
    /// (TableList_DAL) and fetches from the base endpoint each table whose version isn't cached;
    /// without an answer it takes the cached or shipped file. A table that is missing or can't be
    /// read is logged as an error and leaves its map empty; the load goes on.
    /// </summary>
    public abstract class JsonAPIService : GenericAPIService
    {
        public enum DataMode
        {
            LocalOnly,
            OnlineIfAvailable
        }

        protected CacheService cacheService;
        private Task schedule;
        private TableList_DAL tableList;
        private int pendingLoads;

        protected abstract void QueueMetadataLoad(Task schedule);

        public void Initialize(DataMode mode)
        {
            cacheService = new CacheService(mode == DataMode.LocalOnly);
            tableList = null;
            schedule = new Task(false, false, true);
            if (mode == DataMode.OnlineIfAvailable)
            {
                bool answered = false;
                DoRequest(GetIndexAPIEndpoint(), text =>
                {
                    tableList = JsonConvert.DeserializeObject<TableList_DAL>(text);
                    answered = true;
                }, error =>
                {
                    D.Warn("Metadata table list unavailable, using local data: " + error);
                    answered = true;
                });
                schedule.then("WaitForTableList", (t, dt) => answered);
            }
            schedule.then("QueueMetadataLoad", (t, dt) =>
            {
                QueueMetadataLoad(schedule);
                schedule.then("LoadComplete", delegate
                {
                    Messenger.Broadcast("LoadComplete:Metadata");
                    return true;
                });
                return true;
            });
        }

        private void Update()
        {
            if (schedule != null && schedule.update(Time.deltaTime))
            {
                schedule = null;
            }
        }

        /// <summary>
        /// Fills map from the table of that name through each row's own Instantiate(); rows whose
        /// definition isn't a TDef (e.g. a Constants row of the other type) are left out. The map
        /// is cleared first unless clearMap is false (a second table into the same map).
        /// </summary>
        protected void LoadMetadataResource<TDal, TKey, TDef>(Dictionary<TKey, TDef> map, string resourceName, bool clearMap = true) where TDal : DALObject
        {
            if (clearMap)
            {
                map.Clear();
            }
            pendingLoads++;
            GetTable(resourceName, text =>
            {
                pendingLoads--;
                if (text == null)
                {
                    D.Error("Metadata table {0} not found", resourceName);
                    return;
                }
                try
                {
                    foreach (TDal row in JsonConvert.DeserializeObject<List<TDal>>(text))
                    {
                        object definition = row.Instantiate();
                        if (definition is TDef)
                        {
                            map[(TKey)row.Id()] = (TDef)definition;
                        }
                    }
                }
                catch (Exception e)
                {
                    D.Error("Metadata table {0} could not be read: {1}", resourceName, e.Message);
                }
            });
        }

        protected void QueueWaitForFinishedTasks()
        {
            schedule.then("WaitForFinishedTasks", (t, dt) => pendingLoads == 0);
        }

        private void GetTable(string name, Action<string> done)
        {
            if (tableList == null)
            {
                done(cacheService.Load(name));
                return;
            }
            string version = tableList.VersionForTable(name);
            if (cacheService.IsCurrent(name, version))
            {
                done(cacheService.Load(name));
                return;
            }
            TableEntry_DAL entry = tableList.tables.Find(e => e.name == name);
            DoRequest(GetBaseAPIEndpoint() + (entry != null ? entry.path : name), text =>
            {
                cacheService.Save(name, version, text);
                done(text);
            }, error =>
            {
                D.Warn("Metadata table {0} unavailable, using local data: {1}", name, error);
                done(cacheService.Load(name));
            });
        }
    }
}
