namespace ElleLix.Visualization.Layout.Model.Parser
{
    using System.Collections.Generic;

    /// <summary>
    /// Turns input into an IResult tree, and turns encoded result names back into key/value pairs.
    /// Keys carry element names, and values may be missing when the name cannot be reverse-mapped.
    /// </summary>
    internal interface IGrammar
    {
        /// <summary>
        /// Decodes an encoded name into its individual elements.
        /// </summary>
        /// <param name="encodedName">
        /// The encoded name.
        /// </param>
        /// <returns>
        /// The decoded name, if the decoder does proper reverse-mapping. Otherwise,
        /// the key only receives the element name without any values associated with it.
        /// </returns>
        IDictionary<string, string> Decode(string encodedName);

        /// <summary>
        /// Parses an input string based on the grammar.
        /// </summary>
        /// <param name="input">
        /// The input string to parse.
        /// </param>
        /// <returns>
        /// The parse, as series of results matching the rules defined in the grammar.
        /// </returns>
        IResult Parse(string input);
    }
}
