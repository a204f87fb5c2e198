/*
 * Pairs a string key with a list of values of any type; Value is shorthand for the first one.
 */
using System.Collections.Generic;

namespace Jalrivia.GameSystem.Definitions
{
    public class ConstantsDefinition<T>
    {
        public ConstantsDefinition(string key, List<T> values)
        {
            Key = key;
            Values = values;
        }

        public string Key { get; set; }
        public List<T> Values { get; set; }
        /// <summary>
        /// Throws ArgumentOutOfRangeException when Values is empty and NullReferenceException when
        /// it is null.
        /// </summary>
        public T Value { get { return Values[0]; } }
    }
}
