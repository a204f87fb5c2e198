/*
 * Holds one consumable item row, with its name, image, type, value and product id, and builds a
 * ConsumableDefinition from it; both Id methods return _id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
    [Serializable]
    public class Consumable_DAL : DALObject
    {
        public string GOOGLEFU_ID;
        public int _id;
        public string name;
        public string imageName;
        public string consumableType;
        public int consumableValue;
        public string productId;

        #region implemented members of DALObject

        /// <summary>
        /// Returns the typed ConsumableDefinition as object, so code holding only a DALObject can
        /// build it without knowing the row type.
        /// </summary>
        object DALObject.Instantiate ()
        {
            return Instantiate();
        }
        
        object DALObject.Id()
        {
            return _id;
        }

        #endregion
        
        public int Id()
        {
            return _id;
        }

        public ConsumableDefinition Instantiate()
        {
            return new ConsumableDefinition (this);
        }

    }
}
