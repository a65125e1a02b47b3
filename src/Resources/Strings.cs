namespace ElleLix.Visualization.Layout.Resources
{
    using System.IO;

    /// <summary>
    /// The library's strings: the base of generated pane names and the XSD text of layout documents
    /// of versions 1 to 6, which are embedded from the files beside this one.
    /// </summary>
    internal static class Strings
    {
        internal const string Layout_DefaultNewName = "Pane";

        internal static string LayoutSchema_v1 => Read("LayoutSchema_v1.xsd");

        internal static string LayoutSchema_v2 => Read("LayoutSchema_v2.xsd");

        internal static string LayoutSchema_v3 => Read("LayoutSchema_v3.xsd");

        internal static string LayoutSchema_v4 => Read("LayoutSchema_v4.xsd");

        internal static string LayoutSchema_v5 => Read("LayoutSchema_v5.xsd");

        internal static string LayoutSchema_v6 => Read("LayoutSchema_v6.xsd");

        private static string Read(string fileName)
        {
            using (var stream = typeof(Strings).Assembly.GetManifestResourceStream(typeof(Strings).Namespace + "." + fileName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
