/*
 * Turns one named constant row, a type tag plus a list of raw text cells, into a typed
 * ConstantsDefinition. The type tag decides whether the cells become floats or stay strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{ 
[Serializable]
	public class Constants_DAL : DALObject
    {
        public string GOOGLEFU_ID;
		public int _id;
        public string _type;
		public List<string> _value;

        #region implemented members of DALObject

        /// <summary>
        /// The comparisons are exact and case-sensitive, so a tag of "Float" or "int" matches
        /// neither branch.
        /// </summary>
        object DALObject.Instantiate ()
        {
            if (_type == "float")
            {
                // With AllowThousands and the invariant culture, a cell "1,250.5" parses to
                // 1250.5.
                List<float> values = new List<float>();
                for (int i = 0; i < _value.Count; i++)
                {
                    float result = 0.0f;
                    // Unparsable cells are skipped, so {"1.5","x","2"} yields two floats. Parsing
                    // uses the invariant culture.
                    if (float.TryParse(_value[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        values.Add(result);
                    }
                }
                return Instantiate(values);
            } 
            else if (_type == "string")
            {
                return Instantiate(_value);
            }
            // Any other _type yields null instead of a definition.
            return null;
        }
        /// <summary>
        /// The interface key is the GOOGLEFU_ID string, while the typed Id() returns the integer
        /// _id.
        /// </summary>
        object DALObject.Id()
        {
            return GOOGLEFU_ID;
        }
        #endregion

        public int Id()
        {
            return _id;
        }

		/// <summary>
		/// Both overloads name the definition by GOOGLEFU_ID rather than _id; the string overload
		/// is handed _value itself.
		/// </summary>
		public ConstantsDefinition<string> Instantiate(List<string> value)
        {
			return new ConstantsDefinition<string> (GOOGLEFU_ID, value);
        }

		public ConstantsDefinition<float> Instantiate(List<float> value)
		{
			return new ConstantsDefinition<float> (GOOGLEFU_ID, value);
		}
    }
}
