/*
 * Runs a small line-based script in which each statement is an assignment or an if/else header,
 * evaluating them in order with Evaluant.Calculator and storing each value in Results so later
 * statements can read it. The constructor prepares the text once: it can cut the script at one
 * variable, reads the '# ID:' descriptions, and then strips comments. Evaluate can then run
 * repeatedly over that text. On each run, Parameters are converted to double and, together with
 * Results, passed to every Expression. Function calls go to the static methods of
 * ExpressionFunctions or to the built-in param/hasparam, and the other methods describe the script
 * or render results as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Evaluant.Calculator;
using System.Reflection;
using System.Data;

namespace DormeTo.Coletor.Helpers
{
	public class FLExpression
	{
		#region Properties
		public string ExpressionString { get; set; }

		/// <summary>
		/// Values the script reads by name or through param()/hasparam(); Evaluate replaces this
		/// dictionary with a converted copy, so a caller holding the old dictionary does not see
		/// that copy.
		/// </summary>
		public Dictionary<string, object> Parameters { get; set; }

		/// <summary>
		/// Filled by Evaluate with one entry per assigned variable, keyed by the name as written; a
		/// later assignment to the same name overwrites the earlier value.
		/// </summary>
		public Dictionary<string, object> Results { get; set; }

		/// <summary>
		/// Maps a variable to the text after '# ID:' on its assignment line.
		/// </summary>
		public Dictionary<string, string> ResultsDescriptions { get; set; }

		/// <summary>
		/// Maps a variable to a .NET format string set by a 'name_format = ...' statement; the
		/// dictionary-based GetResultAsstring overloads pass no format.
		/// </summary>
		public Dictionary<string, string> ResultsFormats { get; set; }

		/// <summary>
		/// Set only by the constructor that takes possible parameters; stays null otherwise.
		/// </summary>
		public List<string> RequestParameters { get; set; }

		/// <summary>
		/// Type whose public static methods the script can call; always ExpressionFunctions.
		/// </summary>
		private Type FunctionsType { get; set; }
		#endregion

		#region Constructors
		public FLExpression(string expressionstring) : this(expressionstring, (string)null) { }

		public FLExpression(string expressionstring, string variable)
		{
			// When a variable is given, the script is cut to the assignment lines up to and
			// including that variable's; an unknown variable yields null and the check below
			// throws.
			expressionstring = GetVariableExpression(expressionstring, variable);

			if (string.IsNullOrEmpty(expressionstring))
			{
				throw new ArgumentException("Expression cannot be null or empty");
			}

			// Descriptions are read before comment removal because the '# ID:' text is itself a
			// '#' comment that the next step deletes.
			UpdateResultsDescriptions(expressionstring);
			expressionstring = GetExpressionWithoutComments(expressionstring);

			Results = new Dictionary<string, object>();
			Parameters = new Dictionary<string, object>();
			ResultsFormats = new Dictionary<string, string>();

			ExpressionString = expressionstring;
			FunctionsType = typeof(ExpressionFunctions);
		}

		/// <summary>
		/// The chained constructor runs first; request parameters are then scanned from the raw
		/// argument, so words inside comments also count as candidates.
		/// </summary>
		public FLExpression(string expressionstring, List<string> possibleParameters) : this(expressionstring) { UpdateRequestParameters(expressionstring, possibleParameters); }
		#endregion

		#region Methods
		public Dictionary<string, object> Evaluate()
		{
			if (string.IsNullOrEmpty(ExpressionString))
			{
				throw new ArgumentException("Expression cannot be null or empty");
			}

			// A doubled ';;' stands for a literal semicolon: it is hidden behind a placeholder
			// before the split and restored per statement, so s = 'a;;b' assigns a;b.
			var resultados = ExpressionString.Replace(";;", "#-.-#").Split(new char[] { '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (resultados.Length == 0)
			{
				throw new ArgumentException("Expression cannot be null or empty");
			}

			Results.Clear();
			// Runs on every call so numeric parameters reach the expressions as double.
			ConvertParamsToDouble();

			// boolIf holds the last if condition, and isIf/isElse mark that statements are inside
			// that branch. isInicioIf/isInicioElse mark a branch opened with a brace, which lasts
			// until a line starting with '}'; a branch without a brace covers only the next
			// statement when skipped.
			bool boolIf = true;
			bool isIf = false;
			bool isElse = false;
			bool isInicioIf = false;
			bool isInicioElse = false;

			foreach (string result in resultados)
			{
				string resultString = result.Replace("#-.-#", ";");

				// 'else', '} else' and '} else {' all switch to the else branch; only a trailing
				// brace makes it a multi-line block.
				if (resultString.IsMatch(@"^\s*\}?\s*else\s*\{?\s*$"))
				{
					isIf = false;
					isElse = true;
					isInicioElse = resultString.Trim().EndsWith("{");
				}
				else if (isIf && isInicioIf && resultString.Trim().StartsWith("}"))
				{
					isIf = false;
					isInicioIf = false;
				}
				else if (isElse && isInicioElse && resultString.Trim().StartsWith("}"))
				{
					isElse = false;
					isInicioElse = false;
				}
				else if ((isIf && !boolIf) || (isElse && boolIf))
				{
					if (isIf && !isInicioIf)
					{
						isIf = false;
					}
					if (isElse && !isInicioElse)
					{
						isElse = false;
					}
				}
				else
				{
					// Names may use letters, digits, '_', ':' and '$'; lines matching neither
					// pattern, such as stray text, are ignored.
					string padraoVariavel = @"^\s*([a-zA-Z0-9_:\$]+)\s*\={1}\s*(.*)$";
					string padraoFuncao = @"^\s*(if\s*\(.*)\s*\{?\s*$";

					var resMatchVariavel = Regex.Match(resultString, padraoVariavel);
					var resMatchFuncao = Regex.Match(resultString, padraoFuncao);

					if (resMatchVariavel.Success || resMatchFuncao.Success)
					{
						var variavel = resMatchVariavel.Success ? resMatchVariavel.Groups[1].Value.Trim() : null;
						var expressao = resMatchVariavel.Success ? resMatchVariavel.Groups[2].Value.Trim() : resMatchFuncao.Groups[1].Value.Trim();

						if (resMatchFuncao.Success)
						{
							// The condition is taken between the first '(' and the last ')', which
							// also drops a trailing '{': 'if (x > 2) {' gives 'x > 2'.
							var inicioIf = expressao.IndexOf("(") + 1;
							var fimIf = expressao.LastIndexOf(")");
							expressao = expressao.Substring(inicioIf, fimIf - inicioIf);
							isIf = true;
							isElse = false;
							isInicioIf = resultString.Trim().EndsWith("{");
						}

						#region Expression evaluation
						Expression exp = new Expression(expressao);
						// Function calls inside the expression are sent to ExpEvaluateFunction.
						exp.EvaluateFunction += new EvaluateFunctionHandler(ExpEvaluateFunction);
						foreach (string key in Parameters.Keys)
						{
							exp.Parameters[key] = Parameters[key];
						}
						// Results are copied after Parameters, so a script variable hides a
						// parameter with the same name.
						foreach (string key in Results.Keys)
						{
							exp.Parameters[key] = Results[key];
						}

						object resultado = null;

						try
						{
							resultado = exp.Evaluate();
						}
						catch (DivideByZeroException ex) { throw new DivideByZeroException("Divide by zero exception: " + expressao, ex); }
						catch (OverflowException ex) { throw new OverflowException("Overflow Exception: " + expressao, ex); }
						catch (System.Reflection.TargetInvocationException ex)
						{
							if (ex.InnerException != null && ex.InnerException is ExpressionException)
							{
								throw (ex.InnerException as ExpressionException);
							}
							else
							{
								throw new Exception("Exception: " + expressao, ex);
							}
						}
						catch (Exception ex) { throw new Exception("Exception: " + expressao, ex); }

						if (resMatchFuncao.Success)
						{
							#region Resolve if expression
							// A result that Convert.ToBoolean cannot convert makes this throw; a
							// numeric result counts as true when nonzero.
							boolIf = Convert.ToBoolean(resultado);
							#endregion
						}

						if (!String.IsNullOrEmpty(variavel))
						{
							#region Resolve variable expression
							// 'total_format = '0.00'' stores a format for total only if total was
							// already assigned; otherwise it is kept as an ordinary result named
							// total_format.
							if (variavel.EndsWith("_format") && Results.ContainsKey(variavel.Replace("_format", "")))
							{
								ResultsFormats[variavel.Replace("_format", "")] = Convert.ToString(resultado);
							}
							else
							{
								Results[variavel] = resultado;
							}
							#endregion
						}
						#endregion
					}
				}
			}

			return Results;
		}

		/// <summary>
		/// Comment markers inside single-quoted strings are kept, and line comments leave their
		/// newline so statement boundaries survive: 'x = 1 // note' becomes 'x = 1 '.
		/// </summary>
		public string GetExpressionWithoutComments(string expression)
		{
			expression = GetExpression(expression, "//", "\n");
			expression = GetExpression(expression, "#", "\n");
			expression = GetExpression(expression, "/*", "*/");
			expression = GetExpression(expression, "#region", "\n");
			expression = GetExpression(expression, "#endregion", "\n");

			return expression;
		}

		public Dictionary<string, string> GetFunctions()
		{
			// Each key is the lowercase method name with parameter type names and lowercase
			// parameter names, ordered by name and mapped to an empty description. The three
			// built-ins are added by hand because they are not methods of FunctionsType.
			var retorno = new Dictionary<string, string>();
			foreach (MethodInfo method in FunctionsType.GetMethods(BindingFlags.Static | BindingFlags.Public).OrderBy(m => m.Name.ToLower()))
			{
				string description = method.Name.ToLower();
				description += "(";
				description += method.GetParameters().Concat(p => p.ParameterType.Name + " " + p.Name.ToLower(), ", ", null, null, true);
				description += ")";
				retorno[description] = "";
			}
			retorno.Add("if(bool condition, object trueResult, object falseResult)", "");
			retorno.Add("param(string parameterName)", "");
			retorno.Add("hasparam(string parameterName)", "");
			return retorno;
		}

		/// <summary>
		/// The name is compared ignoring case; statements that are not assignments, such as if/else
		/// lines and braces, are dropped, and everything after the matching assignment is
		/// discarded.
		/// </summary>
		public string GetVariableExpression(string expressionstring, string variable)
		{
			if (string.IsNullOrEmpty(variable))
			{
				return expressionstring;
			}

			var resultados = expressionstring.Split(new char[] { '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (resultados.Length == 0)
			{
				throw new ArgumentException("Expression cannot be null or empty");
			}

			bool foundVariable = false;
			var resultado = new StringBuilder();

			foreach (string result in resultados)
			{
				string padrao = @"^\s*([a-zA-Z0-9_:\$]+)\s*\={1}\s*(.*)$";
				if (Regex.IsMatch(result, padrao))
				{
					var variableStr = Regex.Match(result, padrao).Groups[1].Value.Trim();
					resultado.Append(result);
					resultado.Append("\r\n");
					if (variableStr.ToLower() == variable.ToLower())
					{
						foundVariable = true;
						break;
					}
				}
			}

			if (!foundVariable)
			{
				return null;
			}

			return resultado.ToString();
		}

		public List<string> GetVariables()
		{
			// Assigned names come first in script order, duplicates included, followed by every
			// parameter key.
			List<string> variables = new List<string>();
			foreach (string result in ExpressionString.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string variavel = GetVariable(result);
				if (!string.IsNullOrEmpty(variavel))
				{
					variables.Add(variavel);
				}
			}

			foreach (var item in Parameters)
			{
				variables.Add(item.Key);
			}

			return variables;
		}

		public string GetVariable(string expression)
		{
			if (string.IsNullOrEmpty(expression))
			{
				return null;
			}

			// For multi-line input only the last line is inspected.
			if (expression.Contains("\n"))
			{
				string[] expressions = expression.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				expression = expressions[expressions.Length - 1];
			}

			string padraoVariavel = @"^\s*([a-zA-Z0-9_:\$]+)\s*\={1}\s*(.*)$";
			if (Regex.IsMatch(expression, padraoVariavel))
			{
				return Regex.Match(expression, padraoVariavel).Groups[1].Value.Replace("\r", "").Replace("\n", "").Trim();
			}

			return null;
		}

		public string GetResultAsstring()
		{
			return GetResultAsstring(Results);
		}

		public string GetResultAsstring(Dictionary<string, object> rs)
		{
			string retorno = "";
			foreach (string key in rs.Keys)
			{
				retorno += key + ": " + GetResultValue(rs[key], null) + " \n";
			}
			return retorno;
		}

		public Dictionary<string, string> GetResultAsstringDictionary(Dictionary<string, object> rs)
		{
			Dictionary<string, string> retorno = new Dictionary<string, string>();
			foreach (string key in rs.Keys)
			{
				retorno[key] = GetResultValue(rs[key], null);
			}
			return retorno;
		}

		/// <summary>
		/// GetValue1 supplies each value and GetValue2 the format handed to GetResultValue.
		/// </summary>
		public string GetResultAsstring(MDTwoValues<string, object, string> rs)
		{
			string retorno = "";
			foreach (string key in rs.Keys)
			{
				retorno += key + ": " + GetResultValue(rs.GetValue1(key), rs.GetValue2(key)) + " \n";
			}
			return retorno;
		}

		/// <summary>
		/// Returns false without setting a result when the name is empty or matches neither a
		/// FunctionsType method (ignoring case) nor param/hasparam.
		/// </summary>
		private bool ExpEvaluateFunction(string name, FunctionArgs args)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			BindingFlags flag = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;

			MemberInfo[] mInfo = FunctionsType.GetMember(name, flag);
			if (mInfo.Length == 0 && name.ToLower() != "param" && name.ToLower() != "hasparam")
			{
				return false;
			}

			//Ensure parameters resolve any expression/variables they contain            
			foreach (Expression e in args.Parameters)
			{
				if (e != null && e is Expression)
				{
					e.EvaluateFunction += new EvaluateFunctionHandler(ExpEvaluateFunction);
				}
			}

			var functionParams = new List<Object>();
			foreach (Expression arg in args.Parameters)
			{
				functionParams.Add(arg != null && arg is Expression ? arg.Evaluate() : arg);
			}

			// param('Area', 0) returns the non-null value stored under area, comparing names
			// case-insensitively; otherwise it returns the second argument, or null when there is
			// none. If several keys differ only by case, the last non-null one enumerated wins.
			if (name.ToLower() == "param")
			{
				var parameterName = Convert.ToString(functionParams[0]);
				object defaultValue = functionParams.Count() > 1 ? functionParams[1] : null;

				if (Parameters.ContainsKey(parameterName) && Parameters[parameterName] != null)
				{
					defaultValue = Parameters[parameterName];
				}

				foreach (string key in Parameters.Keys)
				{
					if (key.ToLower() == parameterName.ToLower() && Parameters[key] != null)
					{
						defaultValue = Parameters[key];
					}
				}

				args.Result = defaultValue;
				return true;
			}

			// Returns true only when some key equal to the name, ignoring case, holds a non-null
			// value.
			if (name.ToLower() == "hasparam")
			{
				var parameterName = Convert.ToString(functionParams[0]);
				bool hasParameter = false;

				if (Parameters.ContainsKey(parameterName) && Parameters[parameterName] != null)
				{
					hasParameter = true;
				}

				foreach (var key in Parameters.Keys)
				{
					if (key.ToLower() == parameterName.ToLower() && Parameters[key] != null)
					{
						hasParameter = true;
					}
				}

				args.Result = hasParameter;
				return true;
			}

			// Arguments are passed by position, so their runtime types decide which overload is
			// bound; exceptions thrown by the method come back wrapped in
			// TargetInvocationException.
			args.Result = FunctionsType.InvokeMember(name, flag, null, null, functionParams.ToArray());
			return true;
		}

		/// <summary>
		/// Removes every unquoted span from start up to end. With a '\n' end the newline is kept;
		/// with other ends the end marker is removed too; a missing end removes everything to the
		/// end of the text.
		/// </summary>
		private string GetExpression(string text, string start, string end)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end))
			{
				return text;
			}

			var pos = -1;
			while (true)
			{
				#region Find start
				// After a removal, pos can sit at or past the end, where pos + 1 would be out of
				// range for IndexOf, so the search stops.
				if (pos >= text.Length)
				{
					pos = -1;
				}
				else
				{
					// The search resumes just after pos; a match inside a quoted string is skipped
					// by continuing from it.
					pos = text.IndexOf(start, pos + 1);
					if (pos != -1)
					{
						if (IsInsidestring(text, pos))
						{
							continue;
						}
					}
				}
				#endregion

				if (pos == -1) { break; }

				#region find end
				int endPos = text.IndexOf(end, pos);
				if (endPos == -1)
				{
					endPos = text.Length;
					text = text.Remove(pos, endPos - pos);
				}
				else if (end == "\n")
				{
					text = text.Remove(pos, endPos - pos);
				}
				else
				{
					text = text.Remove(pos, endPos - pos + end.Length);
				}
				#endregion
			}

			return text;
		}

		/// <summary>
		/// Counts the single quotes before index; an odd count means the index lies in a quoted
		/// string. In a = 'x//y' the '//' has one quote before it, so it is kept.
		/// </summary>
		private bool IsInsidestring(string text, int index)
		{
			bool isInsidestring = false;
			for (int i = 0; i < index; i++)
			{
				if (text[i] == '\'')
				{
					isInsidestring = !isInsidestring;
				}
			}
			return isInsidestring;
		}

		private void UpdateResultsDescriptions(string expressionstring)
		{
			if (ResultsDescriptions == null)
			{
				ResultsDescriptions = new Dictionary<string, string>();
			}
			ResultsDescriptions.Clear();

			if (string.IsNullOrEmpty(expressionstring))
			{
				return;
			}

			var resultados = expressionstring.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string result in resultados)
			{
				// Example: 'area = w * h # ID: Plot area' stores 'Plot area' under area. The
				// right-hand side may hold only the listed characters, so a line using others gets
				// no description.
				string padrao = @"\s*([a-zA-Z0-9_:\$]+)\s*\={1}\s*[a-zA-Z0-9 _\-\+\/\*\^\(\)\<\>\=\.\,\""']+\s*#\s*ID\s*:\s*(.*)$";
				var resMatch = Regex.Match(result, padrao);
				if (resMatch.Success)
				{
					string variavel = resMatch.Groups[1].Value.Replace("\r", "").Replace("\n", "").Trim();
					string description = resMatch.Groups[2].Value.Replace("\r", "").Replace("\n", "").Trim();
					ResultsDescriptions[variavel] = description;
				}
			}
		}

		private void UpdateRequestParameters(string expressionstring, List<string> possibleParameters)
		{
			if (RequestParameters == null)
			{
				RequestParameters = new List<string>();
			}
			RequestParameters.Clear();

			if (string.IsNullOrEmpty(expressionstring))
			{
				return;
			}

			var resultados = expressionstring.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Every word (letters, ç, digits, underscore) becomes a candidate; Groups holds the
			// whole match and the captured word, which are the same text, and duplicates are
			// removed below.
			var variableEndMatches = Regex.Matches(expressionstring, @"([A-Za-zç0-9_]+)");
			foreach (Match m in variableEndMatches)
			{
				for (int i = 0; i < m.Groups.Count; i++)
				{
					RequestParameters.Add(m.Groups[i].Value.ToString());
				}
			}

			// remove duplicate from list
			RequestParameters = RequestParameters.Distinct().ToList();
			// Keeps only exact, case-sensitive matches: 'y = area * 2' with possible parameters
			// area and z leaves [area].
			RequestParameters.RemoveAll(obj => !possibleParameters.Any(v => v == obj));
		}

		private void ConvertParamsToDouble()
		{
			// The new dictionary uses the default case-sensitive comparer, whatever comparer the
			// caller's dictionary had.
			var newParameters = new Dictionary<string, object>();

			foreach (var param in Parameters.Keys)
			{
				newParameters[param] = GetParameter(Parameters[param]);
			}

			Parameters = newParameters;
		}

		private object GetParameter(object obj)
		{
			// Decimal and Int32 become double, and lists are copied recursively into a new
			// List<object>; other values, including other integer types, pass through.
			if (obj is Decimal || obj is Int32) { return Convert.ToDouble(obj); }
			if (obj is System.Collections.IList)
			{
				var lista = new List<object>();
				foreach (object v in (obj as System.Collections.IList))
				{
					lista.Add(GetParameter(v));
				}
				return lista;
			}
			return obj;
		}

		private string GetResultValue(object obj, string format)
		{
			if (obj == null) { return "null"; }
			if (obj is Double || obj is Decimal || obj is Int32)
			{
				double resultado = Convert.ToDouble(obj);
				// The default pattern gives up to 15 decimals with no grouping, and the culture's
				// decimal separator becomes '.', so 2.5 under a comma culture prints 2.5 and 3.0
				// prints 3.
				return string.Format(string.IsNullOrEmpty(format) ? "{0:##############0.###############}" : ("{0:" + format + "}"), resultado).Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
			}
			if (obj is String) { return "'" + (string.IsNullOrEmpty(format) ? Convert.ToString(obj) : string.Format("{0:" + format + "}", obj)) + "'"; }
			if (obj is Boolean)
			{
				// Without a format, booleans print as lowercase true/false.
				return string.IsNullOrEmpty(format) ? Convert.ToString(obj).ToLower() : string.Format("{0:" + format + "}", obj);
			}
			if (obj is DateTime)
			{
				DateTime data = (DateTime)obj;
				// Dates at exactly midnight print as dd/MM/yyyy; others include HH:mm:ss.
				return "'" + (string.IsNullOrEmpty(format) ? (data.Hour == 0 && data.Minute == 0 && data.Second == 0 && data.Millisecond == 0 ? string.Format("{0:dd/MM/yyyy}", data) : string.Format("{0:dd/MM/yyyy HH:mm:ss}", data)) : string.Format("{0:" + format + "}", obj)) + "'";
			}
			if (obj is System.Collections.IList)
			{
				System.Collections.IList lista = obj as System.Collections.IList;
				if (lista.Count == 0) { return "list()"; }
				string retorno = "list( ";
				foreach (var item in lista)
				{
					retorno += GetResultValue(item, format) + ", ";
				}

				// Drops the trailing ', ': a list holding 1 and 2 gives list( 1, 2 ).
				return retorno.Remove(retorno.Length - 2, 2) + " )";
			}
			if (obj is System.Collections.IDictionary)
			{
				System.Collections.IDictionary dicionario = obj as System.Collections.IDictionary;
				if (dicionario.Count == 0) { return "dictionary()"; }
				string retorno = "dictionary( ";
				foreach (var key in dicionario.Keys)
				{
					// Each entry renders as {key, value}, with the same format applied to both.
					retorno += "{" + GetResultValue(key, format) + ", " + GetResultValue(dicionario[key], format) + "}, ";
				}

				return retorno.Remove(retorno.Length - 2, 2) + " )";
			}
			return string.IsNullOrEmpty(format) ? Convert.ToString(obj) : string.Format("{0:" + format + "}", obj);
		}
		#endregion
	}
}
