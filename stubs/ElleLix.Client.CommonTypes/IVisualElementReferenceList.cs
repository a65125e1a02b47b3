// Stand-in for the ElleLix client's common types library (ElleLix.Client.CommonTypes), which is not
// available here: only the members that the layout library calls. The host hands an implementation
// to Layout.Save and Layout.Load.
namespace ElleLix.Client.CommonTypes
{
    using System;

    /// <summary>
    /// A list of references to other visual elements that a saved document stores by id.
    /// </summary>
    public interface IVisualElementReferenceList
    {
        /// <summary>
        /// Adds a reference to the list and returns its id.
        /// </summary>
        /// <param name="value">The referenced element.</param>
        /// <param name="kind">The kind of the referenced element.</param>
        int AddReference(string value, string kind);

        /// <summary>
        /// Gets the reference with the given id as (kind, value).
        /// </summary>
        Tuple<string, string> GetReference(int id);
    }
}
