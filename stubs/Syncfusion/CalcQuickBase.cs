// Stand-in for Syncfusion.Calculate's CalcQuickBase (paid, not served): the formula is evaluated by NCalc.
using NCalc;
using NCalc.Handlers;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.Calculate
{
    public class CalcQuickBase
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public bool AutoCalc { get; set; }

        /// <summary>
        /// The value of the variable that a formula names as [key].
        /// </summary>
        public string this[string key]
        {
            get => _values[key];
            set => _values[key] = value;
        }

        /// <summary>
        /// Computes a formula such as "=RoundUp([Width]*[Height], 1)" and returns the result as text
        /// (a whole number without decimals); a problem comes back as its message, not as an
        /// exception.
        /// </summary>
        public string ParseAndCompute(string formula)
        {
            try
            {
                var expression = new Expression(formula.StartsWith("=") ? formula.Substring(1) : formula);
                expression.EvaluateParameter += EvaluateParameter;
                expression.EvaluateFunction += EvaluateFunction;
                var result = Convert.ToDouble(expression.Evaluate(), CultureInfo.InvariantCulture);
                if (double.IsInfinity(result) || double.IsNaN(result))
                {
                    return "Division by zero.";
                }
                return result.ToString("G15", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private void EvaluateParameter(string name, ParameterEventArgs args)
        {
            if (_values.TryGetValue(name, out var text))
            {
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    throw new FormatException($"{name} is not a number: {text}");
                }
                args.Result = number;
            }
        }

        private static void EvaluateFunction(string name, FunctionEventArgs args)
        {
            switch (name.ToUpperInvariant())
            {
                case "MOD":
                    var divisor = Argument(args, 1);
                    if (divisor == 0)
                    {
                        throw new DivideByZeroException("Division by zero.");
                    }
                    // The result takes the sign of the divisor.
                    var dividend = Argument(args, 0);
                    args.Result = dividend - divisor * Math.Floor(dividend / divisor);
                    break;
                case "ROUNDUP":
                    args.Result = Round(args, Math.Ceiling);
                    break;
                case "ROUNDDOWN":
                    args.Result = Round(args, Math.Floor);
                    break;
            }
        }

        /// <summary>
        /// Rounds away from zero (Math.Ceiling) or toward zero (Math.Floor) to the digits given by the
        /// optional second argument.
        /// </summary>
        private static double Round(FunctionEventArgs args, Func<decimal, decimal> toWhole)
        {
            var value = (decimal)Argument(args, 0);
            var scale = (decimal)Math.Pow(10, args.Parameters.Count > 1 ? Argument(args, 1) : 0);
            return (double)(Math.Sign(value) * toWhole(Math.Abs(value) * scale) / scale);
        }

        private static double Argument(FunctionEventArgs args, int index)
        {
            return Convert.ToDouble(args.Parameters.Evaluate(index), CultureInfo.InvariantCulture);
        }
    }
}
