/*
 * Builds and inspects the nodes of a parse tree, where each node holds an encoded name, start and
 * end cursors into the parsed text, and a list of child nodes. The Create overloads check their
 * cursors and build ordinary nodes. The Error overloads build nodes named by a private marker,
 * with the message as their token. The Match overloads run the cursor's own Match, either at a
 * given cursor or at the end of a previous result, so successive matches follow on from one
 * another. A null cursor, result or expression passed in comes back as an error result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElleLix.Visualization.Layout.Model.Parser
{
    internal sealed class Result : IResult
    {
        #region Private Fields

        /// <summary>
        /// Error nodes are recognized by reference to this string instance; see IsError.
        /// </summary>
        private const string ErrorName = "$ERROR";

        /// <summary>
        /// Error(string, IResult) appends to this list after construction, so it stays mutable
        /// internally while Children exposes it only as a sequence.
        /// </summary>
        private readonly IList<IResult> results;

        /// <summary>
        /// Error presets this field to the message; otherwise Token fills it on first read.
        /// </summary>
        private string token;

        #endregion

        #region Constructors

        /// <summary>
        /// The children are copied into a new list, so a later Add on this node leaves the caller's
        /// collection untouched.
        /// </summary>
        private Result(string encodedName, ICursor start, ICursor end, IEnumerable<IResult> subResults)
        {
            results = new List<IResult>(subResults);

            EncodedName = encodedName;

            Start = start;

            End = end;
        }

        /// <summary>
        /// Lets the error factories pass no children at all; the array is wrapped as a sequence and
        /// then copied by the main constructor.
        /// </summary>
        private Result(string encodedName, ICursor start, ICursor end, params IResult[] subResults)
            : this(encodedName, start, end, subResults.Select(r => r))
        {
        }

        #endregion

        #region IResult Members

        public string EncodedName { get; private set; }

        public ICursor Start { get; private set; }

        public ICursor End { get; private set; }

        public string Token
        {
            get
            {
                // Example: a start at position 3 and an end at 7 of the same content give the 4
                // characters from index 3. An empty substring is not null, so it is cached as
                // well. End must be over the same content and not before Start, or Substring
                // throws.
                if (token == null)
                {
                    token = Start.Content.Substring(Start.Position, End.Position - Start.Position);
                }

                return token;
            }
        }

        public IEnumerable<IResult> Children
        {
            get { return results; }
        }

        public bool IsError
        {
            // The comparison is by reference, so only the same string instance counts, such as the
            // interned constant that Error passes. An equal string built at run time does not mark
            // an error.
            get { return object.ReferenceEquals(EncodedName, ErrorName); }
        }

        /// <summary>
        /// Returns the first result below this one, in preorder, with exactly this encoded name,
        /// or null.
        /// </summary>
        public IResult this[string encodedName]
        {
            // Each child is checked in order: a child with the exact name is returned, otherwise
            // its subtree is searched the same way. The search is lazy and stops at the first hit,
            // and names are compared whole, so "LayoutItem" does not find "LayoutItem[0]".
            get { return Children.Select(x => x.EncodedName == encodedName ? x : x[encodedName]).FirstOrDefault(x => x != null); }
        }

        /// <summary>
        /// Create a result with sub-results.
        /// </summary>
        /// <param name="name">Encoded result name.</param>
        /// <param name="start">Result start cursor.</param>
        /// <param name="end">Result end cursor.</param>
        /// <param name="subResults">Child results.</param>
        /// <returns>The result.</returns>
        public static Result Create(string name, ICursor start, IResult end, params IResult[] subResults)
        {
            // A null start or end gives an error on an empty cursor instead of a node. With an
            // IResult end, the new node ends where that result ends.
            if (start == null || end == null)
            {
                return Error("Invalid cursors", new Cursor(string.Empty));
            }

            // This resolves to the ICursor overload, which checks again because end.End may itself
            // be null.
            return Create(name, start, end.End, subResults);
        }

        /// <summary>
        /// Create a result with sub-results.
        /// </summary>
        /// <param name="name">Encoded result name.</param>
        /// <param name="start">Result start cursor.</param>
        /// <param name="end">Result end cursor.</param>
        /// <param name="subResults">Child results.</param>
        /// <returns>The result.</returns>
        public static Result Create(string name, ICursor start, IResult end, IEnumerable<IResult> subResults)
        {
            if (start == null || end == null)
            {
                return Error("Invalid cursors", new Cursor(string.Empty));
            }

            return new Result(name, start, end.End, subResults);
        }

        /// <summary>
        /// Create a result with sub-results.
        /// </summary>
        /// <param name="name">Encoded result name.</param>
        /// <param name="start">Result start cursor.</param>
        /// <param name="end">Result end cursor.</param>
        /// <param name="subResults">Child results.</param>
        /// <returns>The result.</returns>
        public static Result Create(string name, ICursor start, ICursor end, params IResult[] subResults)
        {
            if (start == null || end == null)
            {
                return Error("Invalid cursors", new Cursor(string.Empty));
            }

            return new Result(name, start, end, subResults);
        }

        /// <summary>
        /// Create a result with sub-results.
        /// </summary>
        /// <param name="name">Encoded result name.</param>
        /// <param name="start">Result start cursor.</param>
        /// <param name="end">Result end cursor.</param>
        /// <param name="subResults">Child results.</param>
        /// <returns>The result.</returns>
        public static Result Create(string name, ICursor start, ICursor end, IEnumerable<IResult> subResults)
        {
            if (start == null || end == null)
            {
                return Error("Invalid cursors", new Cursor(string.Empty));
            }

            return new Result(name, start, end, subResults);
        }

        /// <summary>
        /// Create an error return.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>The error result.</returns>
        public static Result Error(string error)
        {
            // With no position given, Error(string, ICursor) substitutes a cursor over empty
            // content.
            return Result.Error(error, (ICursor)null);
        }

        /// <summary>
        /// Create an error return with sub-result.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <param name="failed">Failed sub-result.</param>
        /// <returns>The error result.</returns>
        public static Result Error(string error, IResult failed)
        {
            // The error sits where the failed result ended, or on an empty cursor when failed is
            // null.
            var result = Result.Error(error, failed != null ? failed.End : null);
            // The failed result is kept as a child, so callers can follow the chain of errors
            // down to the innermost failure.
            if (failed != null)
            {
                result.results.Add(failed);
            }

            return result;
        }

        /// <summary>
        /// Create an error return.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <param name="at">The failed position.</param>
        /// <returns>The error result.</returns>
        public static Result Error(string error, ICursor at)
        {
            if (at == null)
            {
                at = new Cursor(string.Empty);
            }

            // Start and end are the same cursor, so the node spans no text. Because the message is
            // stored in token, Token returns the message rather than text from the cursor.
            return new Result(Result.ErrorName, at, at)
            {
                token = error
            };
        }

        public static IResult Match(ICursor cursor, char literal)
        {
            // Name and production default to empty strings.
            return Result.Match(cursor, literal, string.Empty, string.Empty);
        }

        public static IResult Match(ICursor cursor, char literal, string name)
        {
            return Result.Match(cursor, literal, name, string.Empty);
        }

        public static IResult Match(ICursor cursor, char literal, string name, string production)
        {
            // Only the cursor is checked here; when production is set, it is preferred over name
            // in the message.
            if (cursor == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid ICursor matching '{0}' in {1}",
                        literal,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            // The cursor's own Match decides the result, both on success and on mismatch.
            return cursor.Match(literal, name);
        }

        public static IResult Match(ICursor cursor, string literal)
        {
            return Result.Match(cursor, literal, string.Empty, string.Empty);
        }

        public static IResult Match(ICursor cursor, string literal, string name)
        {
            return Result.Match(cursor, literal, name, string.Empty);
        }

        public static IResult Match(ICursor cursor, string literal, string name, string production)
        {
            if (cursor == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid ICursor matching \"{0}\" in {1}",
                        literal,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            return cursor.Match(literal, name);
        }

        public static IResult Match(ICursor cursor, Regex expression)
        {
            return Result.Match(cursor, expression, string.Empty, string.Empty);
        }

        public static IResult Match(ICursor cursor, Regex expression, string name)
        {
            return Result.Match(cursor, expression, name, string.Empty);
        }

        public static IResult Match(ICursor cursor, Regex expression, string name, string production)
        {
            // The expression is checked before the cursor, so when both are null the message names
            // the expression; this error has no position.
            if (expression == null)
            {
                return Result.Error("Invalid expression passed to Match", (ICursor)null);
            }

            if (cursor == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid ICursor matching Regex(\"{0}\") in {1}",
                        expression,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            return cursor.Match(expression, name);
        }

        public static IResult Match(IResult result, char literal)
        {
            return Result.Match(result, literal, string.Empty, string.Empty);
        }

        public static IResult Match(IResult result, char literal, string name)
        {
            return Result.Match(result, literal, name, string.Empty);
        }

        /// <summary>
        /// Matching starts at the end of a previous result, so consecutive calls consume the text
        /// in order: after a result ending at position 5, the literal is tried at 5.
        /// </summary>
        public static IResult Match(IResult result, char literal, string name, string production)
        {
            if (result == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid IResult matching '{0}' in {1}",
                        literal,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            return result.End.Match(literal, name);
        }

        public static IResult Match(IResult result, string literal)
        {
            return Result.Match(result, literal, string.Empty, string.Empty);
        }

        public static IResult Match(IResult result, string literal, string name)
        {
            return Result.Match(result, literal, name, string.Empty);
        }

        public static IResult Match(IResult result, string literal, string name, string production)
        {
            if (result == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid IResult matching \"{0}\" in {1}",
                        literal,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            return result.End.Match(literal, name);
        }

        public static IResult Match(IResult result, Regex expression)
        {
            return Result.Match(result, expression, string.Empty, string.Empty);
        }

        public static IResult Match(IResult result, Regex expression, string name)
        {
            return Result.Match(result, expression, name, string.Empty);
        }

        public static IResult Match(IResult result, Regex expression, string name, string production)
        {
            if (expression == null)
            {
                // A null result is allowed here, because Error(string, IResult) handles null; a
                // non-null result is kept as the error's child and its end becomes the error's
                // position.
                return Result.Error("Invalid expression passed to Match", result);
            }

            if (result == null)
            {
                return Result.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid IResult matching Regex(\"{0}\") in {1}",
                        expression,
                        !string.IsNullOrEmpty(production) ? production : name));
            }

            return result.End.Match(expression, name);
        }
        #endregion
    }
}
