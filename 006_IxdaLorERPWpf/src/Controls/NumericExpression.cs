/*
 * Recognises and evaluates simple arithmetic written as text, using decimal values. TryEvaluate
 * turns the text into reverse Polish notation with a shunting-yard pass in ToRpn, then reduces it
 * on a value stack in TryReduce. A null or false from either step, or any exception, gives false
 * with a result of zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxdaLor.ERP.Wpf.Controls;

internal static class NumericExpression
{
	/// <summary>
	/// A leading sign alone does not count, so "-5" gives false while "5-2" and "(5)" give true.
	/// </summary>
	internal static bool LooksLikeExpression(string text)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return false;
		}

		var trimmed = text.Trim();
		for (var i = 0; i < trimmed.Length; i++)
		{
			var c = trimmed[i];
			switch (c)
			{
				case '*':
				case '/':
				case '(' or ')':
					return true;
			}

			if ((c is '+' or '-') && i > 0)
			{
				return true;
			}
		}

		return false;
	}

	internal static bool TryEvaluate(string text, out decimal result)
	{
		result = decimal.Zero;
		if (string.IsNullOrWhiteSpace(text))
		{
			return false;
		}

		// Exceptions such as decimal overflow during reduction become a false result.
		try
		{
			var rpn = ToRpn(text);
			return rpn != null && TryReduce(rpn, out result);
		}
		catch (Exception)
		{
			return false;
		}
	}

	private static List<object>? ToRpn(string text)
	{
		var output = new List<object>();
		var operators = new Stack<char>();
		// True where a number, '(' or unary sign may come next; it tells unary '+' and '-' apart
		// from binary ones.
		var expectOperand = true;
		var i = 0;

		while (i < text.Length)
		{
			var c = text[i];

			switch (c)
			{
				case var _ when char.IsWhiteSpace(c):
					i++;
					break;

				case var _ when char.IsDigit(c) || c == '.':
					{
						var start = i;
						// Digits and dots are read as one token; a token like "1.2.3" fails to
						// parse and rejects the whole text.
						while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
						{
							i++;
						}

						if (!decimal.TryParse(text[start..i],
							    NumberStyles.AllowDecimalPoint,
							    CultureInfo.InvariantCulture,
							    out var operand))
						{
							return null;
						}

						output.Add(operand);
						expectOperand = false;
						break;
					}
				case '(':
					operators.Push(c);
					expectOperand = true;
					i++;
					break;

				case ')':
					while (operators.Count > 0 && operators.Peek() != '(')
					{
						output.Add(operators.Pop());
					}

					// A ')' with no matching '(' rejects the text.
					if (operators.Count == 0)
					{
						return null;
					}

					operators.Pop();
					expectOperand = false;
					i++;
					break;

				case '+':
				case '-':
				case '*':
				case '/':
					if (expectOperand)
					{
						if (c == '*' || c == '/')
						{
							return null;
						}

						// Unary minus goes on the stack as 'u' and unary '+' is dropped, so "2*-3"
						// becomes 2 3 u * and gives -6.
						if (c == '-')
						{
							operators.Push('u');
						}
					}
					else
					{
						// Operators of equal or higher precedence are output first, making them
						// left-associative: "8-3-2" becomes 8 3 - 2 - and gives 3.
						while (operators.Count > 0 && operators.Peek() != '(' &&
						       Precedence(operators.Peek()) >= Precedence(c))
						{
							output.Add(operators.Pop());
						}

						operators.Push(c);
						expectOperand = true;
					}

					i++;
					break;

				default:
					return null;
			}
		}

		// A trailing operator such as "5+" leaves an operand still expected and rejects the text.
		if (expectOperand)
		{
			return null;
		}

		while (operators.Count > 0)
		{
			var op = operators.Pop();
			// A leftover '(' means an unclosed parenthesis.
			if (op == '(')
			{
				return null;
			}

			output.Add(op);
		}

		return output;
	}

	private static bool TryReduce(List<object> rpn, out decimal result)
	{
		result = decimal.Zero;
		var stack = new Stack<decimal>();

		foreach (var item in rpn)
		{
			switch (item)
			{
				case decimal value:
					{
						stack.Push(value);
						continue;
					}
				case char { } op:
					{
						if (op == 'u')
						{
							if (stack.Count < 1)
							{
								return false;
							}

							stack.Push(-stack.Pop());
							continue;
						}

						if (stack.Count < 2)
						{
							return false;
						}

						// Right is popped before left, so "8/2" computes 8 divided by 2, not 2
						// divided by 8.
						var right = stack.Pop();
						var left = stack.Pop();
						switch (op)
						{
							case '+':
								stack.Push(left + right);
								continue;
							case '-':
								stack.Push(left - right);
								continue;
							case '*':
								stack.Push(left * right);
								continue;
							case '/':
								// Division by zero returns false instead of throwing.
								if (right == decimal.Zero)
								{
									return false;
								}

								stack.Push(left / right);
								continue;
							default:
								return false;
						}
					}

				default:
					continue;
			}
		}

		// Exactly one value must remain; adjacent numbers such as "2 3" leave two and fail.
		if (stack.Count != 1)
		{
			return false;
		}

		result = stack.Pop();
		return true;
	}

	private static int Precedence(char op)
	{
		// Unary minus binds tightest, then * and /, then + and -.
		return op switch
		{
			'*' or '/' => 2,
			'u' => 3,
			_ => 1
		};
	}
}
