/*
 * Evaluates the stored formula expression with the trait count bound to the variable named traits,
 * and returns the evaluator's result cast to float.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem.Formulas
{
    public class AdventuresAdditionalXPFormula : Formula
    {
        public AdventuresAdditionalXPFormula(List<string> parameters, int id) : base(parameters, id)
        {
        }

        public float Calculate(int traitsNum)
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["traits"] = traitsNum;
            return (float)ExpressionEvaluator.Calculate(formula, variables);
        }
    }
}
