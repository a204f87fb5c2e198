/*
 * Evaluates the stored formula expression with the level bound to the variable named level, and
 * returns the evaluator's result cast to float.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem.Formulas
{
    public class AdventuresBaseXPFormula : Formula
    {
        public AdventuresBaseXPFormula(List<string> parameters, int id) : base(parameters, id)
        {
        }

        public float Calculate(int level)
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["level"] = level;
            return (float)ExpressionEvaluator.Calculate(formula, variables);
        }
    }
}
