// Stand-in for the ElleLix visualization client's common library (ElleLix.Visualization.Client.Common),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;

    /// <summary>
    /// Loads XML schemas and validates documents against them.
    /// </summary>
    public static class SchemaHelper
    {
        /// <summary>
        /// Returns, on first use, one schema set for each schema text.
        /// </summary>
        public static Lazy<List<XmlSchemaSet>> LoadSchema(params string[] xsd)
        {
            return new Lazy<List<XmlSchemaSet>>(() => xsd.Select(text =>
            {
                var set = new XmlSchemaSet();
                using (var reader = new StringReader(text))
                {
                    set.Add(XmlSchema.Read(reader, null));
                }

                set.Compile();
                return set;
            }).ToList());
        }

        /// <summary>
        /// Reads the document and returns it when one of the schema sets accepts it; otherwise, or when
        /// the text is not well-formed XML, returns null.
        /// </summary>
        public static XDocument LoadAndValidateDocument(Stream stream, List<XmlSchemaSet> schemas)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(stream);
            }
            catch (XmlException)
            {
                return null;
            }

            foreach (var set in schemas)
            {
                bool valid = true;
                document.Validate(set, (sender, e) => valid = false);
                if (valid)
                {
                    return document;
                }
            }

            return null;
        }
    }
}
