namespace ElleLix.Visualization.Layout.Model.Parser
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Outcome of a grammar parse.
    /// </summary>
    /// <remarks>
    /// Results are named by the rule canonically defined in the grammar. With
    /// the further facility of being able to encode meta-data into the names, they
    /// can be also used to store additional information about a part. For example,
    /// individual items in lists follow the pattern LIST-N, where N is an index. This
    /// allows the parser to reconstruct the proper order of list items if the elements
    /// are mixed between different levels of the hierarchical name resulting from parsing.
    /// </remarks>
    internal interface IResult
    {
        /// <summary>
        /// Gets the name under which the rule was published.
        /// </summary>
        string EncodedName { get; }

        /// <summary>
        /// Gets the token representing literal text.
        /// </summary>
        string Token { get; }

        /// <summary>
        /// Gets a value indicating whether the result represents an error during the parse.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Gets a cursor indicating the first position of the token.
        /// </summary>
        ICursor Start { get; }

        /// <summary>
        /// Gets a cursor indicating the last position of the token.
        /// </summary>
        ICursor End { get; }

        /// <summary>
        /// Gets the hierarchy of child results created by the parse.
        /// </summary>
        IEnumerable<IResult> Children { get; }

        /// <summary>
        /// Locates the first result based on a preorder traversal of the result hierarchy.
        /// </summary>
        IResult this[string encodedName] { get; }
    }
}
