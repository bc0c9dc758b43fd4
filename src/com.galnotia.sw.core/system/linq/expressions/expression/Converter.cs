/*
 * Turns a predicate lambda into query text. Write walks the body recursively and first asks Uses
 * whether the lambda's parameter lies beneath a node. A subtree without it, such as a captured
 * local, is compiled, run at once and written by Literal, so the text holds values rather than
 * variables. Subtrees with it become operators, member paths and instance calls, and the parameter
 * itself is written as it. Any other shape throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.linq.expressions.expression
{
    /// <summary>
    /// Writes a predicate as text in the syntax of System.Linq.Dynamic.Core over the members of T,
    /// so that the server parses it back against T
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Only these node types are written as operators. A binary node of any other type, such as
        /// Add, that uses the parameter falls to the default case and throws.
        /// </summary>
        private static readonly Dictionary<ExpressionType, String> Operators = new Dictionary<ExpressionType, String>
        {
            { ExpressionType.Equal, "==" }, { ExpressionType.NotEqual, "!=" },
            { ExpressionType.LessThan, "<" }, { ExpressionType.LessThanOrEqual, "<=" },
            { ExpressionType.GreaterThan, ">" }, { ExpressionType.GreaterThanOrEqual, ">=" },
            { ExpressionType.AndAlso, "&&" }, { ExpressionType.OrElse, "||" }
        };

        public static async Task<String> SerializeAsync<T>(Expression<Func<T, bool>> Predicate)
        {
            // Parameters[0] is the single parameter of a Func<T, bool> lambda.
            return await Task.Run(() => Write(Predicate.Body, Predicate.Parameters[0]));
        }

        private static String Write(Expression Node, ParameterExpression Parameter)
        {
            // For D => D.Id == Id the right side holds no D, so it is compiled, run and written as
            // the quoted Guid.
            if (!Uses(Node, Parameter))
                return Literal(Expression.Lambda(Node).Compile().DynamicInvoke());

            switch (Node)
            {
                case BinaryExpression Binary when Operators.ContainsKey(Binary.NodeType):
                    // Each operator is parenthesised, so a || b && c keeps its grouping as (a ||
                    // (b && c)).
                    return $"({Write(Binary.Left, Parameter)} {Operators[Binary.NodeType]} {Write(Binary.Right, Parameter)})";
                case UnaryExpression Unary when Unary.NodeType == ExpressionType.Not:
                    return $"!{Write(Unary.Operand, Parameter)}";
                case UnaryExpression Unary when Unary.NodeType == ExpressionType.Convert:
                    return Write(Unary.Operand, Parameter);
                case ParameterExpression _:
                    return "it";
                case MemberExpression Member when Member.Expression == Parameter:
                    return Member.Member.Name;
                case MemberExpression Member:
                    return $"{Write(Member.Expression, Parameter)}.{Member.Member.Name}";
                // A static call has a null Object, so one that uses the parameter reaches the
                // default case.
                case MethodCallExpression Call when Call.Object != null:
                    return $"{Write(Call.Object, Parameter)}.{Call.Method.Name}({String.Join(", ", Call.Arguments.Select(Argument => Write(Argument, Parameter)))})";
                default:
                    throw new NotSupportedException($"Expression '{Node}' is not supported");
            }
        }

        /// <summary>
        /// Recurses through the node kinds Write handles; a null child or any kind not listed
        /// counts as not using the parameter.
        /// </summary>
        private static Boolean Uses(Expression Node, ParameterExpression Parameter)
        {
            switch (Node)
            {
                case null:
                    return false;
                case ParameterExpression _:
                    return Node == Parameter;
                case BinaryExpression Binary:
                    return Uses(Binary.Left, Parameter) || Uses(Binary.Right, Parameter);
                case UnaryExpression Unary:
                    return Uses(Unary.Operand, Parameter);
                case MemberExpression Member:
                    return Uses(Member.Expression, Parameter);
                case MethodCallExpression Call:
                    return Uses(Call.Object, Parameter) || Call.Arguments.Any(Argument => Uses(Argument, Parameter));
                default:
                    return false;
            }
        }

        private static String Literal(object Value)
        {
            switch (Value)
            {
                case null:
                    return "null";
                case String Text:
                    // Backslashes are doubled before quotes get theirs, so the backslash added
                    // before a quote is not doubled again.
                    return "\"" + Text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                // Guid and dates must come before the IFormattable number case, which would write
                // them without quotes.
                case Guid Id:
                    return "\"" + Id.ToString("D") + "\"";
                case Boolean Flag:
                    return Flag ? "true" : "false";
                case IFormattable Date when Date is DateTime || Date is DateTimeOffset:
                    return "\"" + Date.ToString("o", CultureInfo.InvariantCulture) + "\"";
                case IFormattable Number:
                    // Invariant culture keeps a decimal point, so 1.5 never comes out as 1,5.
                    return Number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Value.ToString();
            }
        }
    }
}
