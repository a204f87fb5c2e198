/*
 * Serves as the base for expression formulas. It takes the first parameter string as the
 * expression text and keeps an id, leaving evaluation to subclasses.
 */
using System.Collections.Generic;

namespace Jalrivia.GameSystem.Formulas
{
    public abstract class Formula
    {
        protected string formula;
        public Formula(List<string> parameters, int id)
        {
            // Only parameters[0] is used, so an empty list throws here.
            formula = parameters[0];
            this.id = id;
        }

        public int id { get; private set; }

        /// <summary>
        /// This logs every variable at error level, one line per key in the form key: value.
        /// </summary>
        protected void PrintVariables(Dictionary<string, object> variables)
        {
            Dictionary<string, object>.KeyCollection keys = variables.Keys;
            foreach (var key in keys)
            {
                UnityEngine.Debug.LogError(key + ": " + variables[key]);
            }
        }
    }
}
