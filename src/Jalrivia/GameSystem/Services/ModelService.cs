/*
 * Keeps a registry of live model objects grouped by the simple name of their runtime type, so
 * types with the same name in different namespaces share one list. Lookups by type return the
 * stored list itself, and GameModel caches the first registered GameModel.
 */
using System;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Base;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Jalrivia.GameSystem.Services
{
    public class ModelService : BaseMonoBehaviour
    {
        public Dictionary<string, List<BaseModel>> ModelDataBase;

        private GameModel gameModel { get; set; }

        private void Awake()
        {
            // The dictionary is created in Awake, so Register and the lookups depend on Awake
            // having run first.
            ModelDataBase = new Dictionary<string, List<BaseModel>>();
        }

        public void Register(BaseModel model)
        {
            string modelName = model.GetType().Name;
            if (!ModelDataBase.ContainsKey(modelName))
            {
                List<BaseModel> module = new List<BaseModel> { model };
                ModelDataBase.Add(modelName, module);
            }
            else if (!ModelDataBase[modelName].Contains(model))
            {
                ModelDataBase[modelName].Add(model);
            }
            else
            {
                // Registering an object that is already present moves it to the end of its list.
                ModelDataBase[modelName].Remove(model);
                ModelDataBase[modelName].Add(model);
            }
            Debug.Log("Register new " + modelName);
        }

        public void UnRegister(BaseModel model)
        {
            string modelName = model.GetType().Name;
            if (ModelDataBase.ContainsKey(modelName) && ModelDataBase[modelName].Contains(model))
            {
                // The list stays in the dictionary even when it becomes empty.
                ModelDataBase[modelName].Remove(model);
            }
        }

        /// <summary>
        /// Matches only the exact runtime type name, so instances of subclasses of T are not
        /// returned.
        /// </summary>
        public List<BaseModel> GetListOfType<T>()
        {
            Type type = typeof(T);
            string modelName = type.Name;
            return GetListOfType(modelName);
        }

        public List<BaseModel> GetListOfType(string type)
        {
            if (ModelDataBase.ContainsKey(type))
            {
                // Callers get the live list, so any changes they make alter the registry.
                return ModelDataBase[type];
            }
            return null;
        }

        public GameModel GameModel()
        {
            // Once found, the cached instance is kept even if it is later unregistered.
            if (gameModel == null)
            {
                List<BaseModel> GameModelList = GetListOfType<GameModel>();
                if (GameModelList != null)
                {
                    gameModel = GameModelList[0] as GameModel;
                }
                else
                {
                    Debug.LogError("GameModel not loaded");
                    return null;
                }
            }
            return gameModel;
        }

        public static ModelService Instance
        {
            get { return ServiceLocator.Get<ModelService>(); }
        }
    }
}
