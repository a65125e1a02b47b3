namespace ElleLix.Visualization.Layout.Model.Parser
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// A read position within Content. Each Match overload tries a char, a string or a regular
    /// expression at Position and reports the outcome as an IResult. The name may be omitted, and
    /// the rule name is then left unset on the result.
    /// </summary>
    internal interface ICursor
    {
        /// <summary>
        /// Gets the parsed content.
        /// </summary>
        string Content { get; }

        /// <summary>
        /// Gets the parse position.
        /// </summary>
        int Position { get; }

        /// <summary>
        /// Attemps to match a literal at the current position.
        /// </summary>
        /// <param name="literal">
        /// The literal to match.
        /// </param>
        /// <param name="name">
        /// Optional rule name to provide to the resulting <see cref="IResult"/>.
        /// </param>
        /// <returns>
        /// Result of the match.
        /// </returns>
        IResult Match(char literal, string name);

        /// <summary>
        /// Attemps to match a literal at the current position.
        /// </summary>
        /// <param name="literal">
        /// The literal to match.
        /// </param>
        /// <param name="name">
        /// Optional rule name to provide to the resulting <see cref="IResult"/>.
        /// </param>
        /// <returns>
        /// Result of the match.
        /// </returns>
        IResult Match(string literal, string name);

        /// <summary>
        /// Attemps to match a regular expresssion at the current position.
        /// </summary>
        /// <param name="expression">
        /// The regular expression to match.
        /// </param>
        /// <param name="name">
        /// Optional rule name to provide to the resulting <see cref="IResult"/>.
        /// </param>
        /// <returns>
        /// Result of the match.
        /// </returns>
        IResult Match(Regex expression, string name);
    }
}
