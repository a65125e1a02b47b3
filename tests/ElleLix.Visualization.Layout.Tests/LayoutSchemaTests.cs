/*
 * Validates layout XML against the schema strings the library holds for versions 1 to 6, which are
 * loaded into a shared list of schema sets. Each text is encoded as UTF-8 into a memory stream and
 * passed with those sets to SchemaHelper.LoadAndValidateDocument. An accepted document comes back
 * as an XDocument and a rejected one as null, and the tests assert only on that difference. The
 * version 6 sample is checked whole and also serves, edited, as the source of the invalid
 * documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using ElleLix.Visualization.Client.Common;
using Xunit;

namespace ElleLix.Visualization.Layout.Tests
{
    /// <summary>
    /// The layout schemas as Layout.Load uses them: a document is accepted when one of the six
    /// schema sets validates it.
    /// </summary>
    public class LayoutSchemaTests
    {
        /// <summary>
        /// What Layout.Save writes for a 1920x1080 layout split into columns: a content pane, a
        /// multi-content pane with one item and a responsive row with one pane, divided by
        /// dividers, and a slide-in pane on the left edge.
        /// </summary>
        private const string Version6Document =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<Layout Version=""6"" Size=""1920"" SizeType=""Variable"" MinSize=""1920"" MaxSize=""1920"" HideWhenEmpty=""true"" Orientation=""Columns"" Width=""1920"" Height=""1080"" Title=""Overview"" TitleMode=""IncludeDefaultPaneContent"" ContentType="""" Target=""Unassigned"" KioskMode=""false"" InitialState=""Maximized"" HasTitleBar=""true"" CanClose=""true"" CanResize=""true"" CanToggleFullScreen=""true"" Background=""#FFE4E4E4"" DisplayInTaskbar=""true"" AutoHideSlideInPanes=""false"" DefaultPane=""Pane1"" IsResponsive=""false"">
  <ContentPane Size=""639"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Name=""Pane1"" ContentTypes=""*"" Opacity=""1"" Background=""#00FFFFFF"" Padding=""0,0,0,0"" CanAutoFill=""false"" DisplayMode=""MaintainAspect"" ContentAlignment=""Center"" InteractionMode=""None"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"" ShowZoomControl=""true"" EnableHierarchyNavigation=""true"" ShowNavigationButtons=""true"" />
  <Divider IsVisible=""true"" Thickness=""1"" IsInteractive=""true"" Color=""#FF606269"" />
  <MultiContentPane Size=""640"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Name=""Pane2"" Opacity=""0.5"" Background=""#00FFFFFF"" Padding=""4,4,4,4"" CanAutoFill=""false"" DisplayMode=""Stretch"" ContentAlignment=""TopLeft"" InteractionMode=""PanAndZoom"" HorizontalScrollBarVisibility=""Never"" VerticalScrollBarVisibility=""Always"" ShowZoomControl=""false"" EnableHierarchyNavigation=""true"" ShowNavigationButtons=""false"" PresentationMode=""Tabbed"" CanUserClose=""true"" MaxItems=""20"" EnableContentNavigation=""true"">
    <MultiContentItem Size=""640"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Orientation=""Rows"">
      <ContentPane Size=""1080"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Name=""Pane3"" Opacity=""1"" Background=""#00FFFFFF"" Padding=""0,0,0,0"" CanAutoFill=""false"" DisplayMode=""MaintainAspect"" ContentAlignment=""Center"" InteractionMode=""None"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"" ShowZoomControl=""true"" EnableHierarchyNavigation=""true"" ShowNavigationButtons=""true"" />
    </MultiContentItem>
  </MultiContentPane>
  <Divider IsVisible=""false"" Thickness=""1"" IsInteractive=""false"" Color=""#FF606269"" />
  <ResponsiveLayoutRow Size=""639"" SizeType=""Fixed"" MinSize=""2"" MaxSize=""800"" HideWhenEmpty=""false"" Orientation=""Columns"" Name=""Row1"" Height=""200"">
    <ResponsiveLayoutPane Size=""300"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Name=""Pane4"" Opacity=""1"" Background=""#00FFFFFF"" Padding=""0,0,0,0"" CanAutoFill=""false"" DisplayMode=""MaintainAspect"" ContentAlignment=""Center"" InteractionMode=""None"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"" ShowZoomControl=""true"" EnableHierarchyNavigation=""true"" ShowNavigationButtons=""false"" PaneRow=""0"" ColXS=""12"" ColSM=""12"" ColMD=""6"" ColLG=""4"" ColXL=""3"" OffsetXS=""0"" OffsetSM=""0"" OffsetMD=""0"" OffsetLG=""0"" OffsetXL=""0"" IsVisibleXS=""true"" IsVisibleSM=""true"" IsVisibleMD=""true"" IsVisibleLG=""true"" IsVisibleXL=""false"" PushXS=""0"" PushSM=""0"" PushMD=""0"" PushLG=""1"" PushXL=""0"" PullXS=""0"" PullSM=""0"" PullMD=""0"" PullLG=""0"" PullXL=""-1"" />
  </ResponsiveLayoutRow>
  <SlideInPane Size=""480"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Orientation=""Rows"" Edge=""Left"" Width=""480"">
    <ContentPane Size=""1080"" SizeType=""Variable"" MinSize=""2"" HideWhenEmpty=""true"" Name=""Pane5"" Opacity=""1"" Background=""#FFE4E4E4"" Padding=""0,0,0,0"" CanAutoFill=""false"" DisplayMode=""MaintainAspect"" ContentAlignment=""Center"" InteractionMode=""None"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"" ShowZoomControl=""true"" EnableHierarchyNavigation=""false"" ShowNavigationButtons=""true"" />
  </SlideInPane>
</Layout>";

        /// <summary>
        /// Enumerable.Range(1, 6) yields versions 1 to 6, and ToArray reads all six schema strings
        /// when the class is initialised. Schemas.Value is first taken in Validate.
        /// </summary>
        private static readonly Lazy<List<XmlSchemaSet>> Schemas = SchemaHelper.LoadSchema(
            Enumerable.Range(1, 6).Select(LayoutSchema).ToArray());

        [Fact]
        public void Version6Document_AsLayoutSaveWritesIt_IsAccepted()
        {
            // Taken unchanged, the sample must be accepted; NotNull is the whole check, because
            // rejection comes back as null.
            Assert.NotNull(Validate(Version6Document));
        }

        [Fact]
        public void Version1Document_WithDoubleSizes_IsAccepted()
        {
            // Differs from the version 6 sample in several ways: it has no XML declaration,
            // fractional sizes such as 1919.5 and 1080.25, a MaxSize of INF, and no Title,
            // IsResponsive or ContentTypes. The test expects one of the six schema sets to accept
            // it.
            const string document =
@"<Layout Version=""1"" Size=""1919.5"" SizeType=""Variable"" MinSize=""1919.5"" MaxSize=""1919.5"" HideWhenEmpty=""true"" Orientation=""Rows"" Width=""1919.5"" Height=""1080.25"" TitleMode=""TitleOnly"" ContentType="""" Target=""Unassigned"" KioskMode=""false"" InitialState=""Normal"" HasTitleBar=""true"" CanClose=""true"" CanResize=""true"" CanToggleFullScreen=""true"" Background=""#FFE4E4E4"" DisplayInTaskbar=""true"" AutoHideSlideInPanes=""false"" DefaultPane=""Pane1"">
  <ContentPane Size=""1080.25"" SizeType=""Variable"" MinSize=""2"" MaxSize=""INF"" HideWhenEmpty=""true"" Name=""Pane1"" Opacity=""1"" Background=""#00FFFFFF"" Padding=""0,0,0,0"" CanAutoFill=""false"" DisplayMode=""MaintainAspect"" ContentAlignment=""Center"" InteractionMode=""None"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"" ShowZoomControl=""true"" EnableHierarchyNavigation=""true"" ShowNavigationButtons=""true"" />
</Layout>";

            Assert.NotNull(Validate(document));
        }

        [Theory]
        [InlineData(" KioskMode=\"false\"", "")]
        [InlineData("</Layout>", "")]
        public void InvalidDocument_GivesNull(string part, string replacement)
        {
            // Replace removes every occurrence of the part, and each appears once in the sample.
            // The first case drops KioskMode from the root element and the second leaves the XML
            // without its closing tag. Both must come back as null without an exception, since a
            // throw would fail the test.
            Assert.Null(Validate(Version6Document.Replace(part, replacement)));
        }

        /// <summary>
        /// Reads Strings.LayoutSchema_vN, as Layout does. Strings is internal; it is read through
        /// reflection because Mono cannot resolve the library's WPF assembly attributes, which an
        /// InternalsVisibleTo check would read.
        /// </summary>
        private static string LayoutSchema(int version)
        {
            // GetValue(null) reads the static property; the name is built from the version, so
            // version 3 reads LayoutSchema_v3.
            return (string)typeof(SchemaHelper).Assembly
                .GetType("ElleLix.Visualization.Layout.Resources.Strings")
                .GetProperty("LayoutSchema_v" + version, BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null);
        }

        private static XDocument Validate(string text)
        {
            // Encoding.UTF8.GetBytes writes no byte order mark, so the bytes begin with the
            // declaration or root element. The stream is disposed once LoadAndValidateDocument
            // returns.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                return SchemaHelper.LoadAndValidateDocument(stream, Schemas.Value);
            }
        }
    }
}
