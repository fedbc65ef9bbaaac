/*
 * Stand-in for Evaluant.Calculator, which no registry serves: the members that
 * Helpers/FLExpression.cs calls (Expression, Parameters, EvaluateFunction, Evaluate, FunctionArgs),
 * handing the parsing and evaluation on to the served NCalcSync.
 * A function handler returns true when it knows the name; when it declines, NCalc's built-in
 * functions run. Exceptions thrown by a handler pass through unwrapped. The argument expressions
 * already evaluate through their parent's handlers, so a handler added to one of them is not added twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evaluant.Calculator
{
    public delegate bool EvaluateFunctionHandler(string name, FunctionArgs args);

    public class FunctionArgs : EventArgs
    {
        private object _result;

        public Expression[] Parameters { get; set; } = new Expression[0];

        public bool HasResult { get; private set; }

        public object Result
        {
            get { return _result; }
            set { _result = value; HasResult = true; }
        }
    }

    public class Expression
    {
        private readonly string _text;
        private readonly Func<object> _argument;

        public Expression(string expression)
        {
            _text = expression;
        }

        private Expression(Func<object> argument)
        {
            _argument = argument;
        }

        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        private EvaluateFunctionHandler _evaluateFunction;

        public event EvaluateFunctionHandler EvaluateFunction
        {
            add { if (_argument == null) _evaluateFunction += value; }
            remove { _evaluateFunction -= value; }
        }

        public object Evaluate()
        {
            if (_argument != null)
                return _argument();

            var exp = new NCalc.Expression(_text, CultureInfo.InvariantCulture);
            foreach (var p in Parameters)
                exp.Parameters[p.Key] = p.Value;
            exp.EvaluateFunction += (name, e) =>
            {
                if (_evaluateFunction == null)
                    return;
                var data = e.Parameters;
                var args = new FunctionArgs
                {
                    Parameters = Enumerable.Range(0, data.Count).Select(i => new Expression(() => data.Evaluate(i))).ToArray()
                };
                foreach (EvaluateFunctionHandler handler in _evaluateFunction.GetInvocationList())
                {
                    if (handler(name, args) || args.HasResult)
                    {
                        e.Result = args.Result;
                        return;
                    }
                }
            };
            return exp.Evaluate();
        }
    }
}
