/*
 * Parses a text description of a layout into a tree of named results: a width and height, a split
 * direction, then a comma-separated run of panes with a divider size between each pair. A pane is
 * either a sized sub-layout in parentheses or a sized, labeled content pane, which may carry an
 * 's' or 't' prefix. The constructor registers one production per Productions member with the
 * Grammar base, and productions refer to each other by their enum name strings. Parse starts the
 * Input production, and Decode splits encoded result names such as "LayoutItem[2]" back into name
 * and index for the Is* checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ElleLix.Visualization.Layout.Model.Parser;
using Grammar = ElleLix.Visualization.Layout.Model.Parser.Grammar;

namespace ElleLix.Visualization.Layout.Model
{
    internal sealed class LayoutParser : Grammar
    {
        #region Public Constants

        /// <summary>
        /// The productions below match these characters through literals and regexes rather than
        /// through these constants, so changing a constant alone does not change what is parsed.
        /// </summary>
        public const char DirectionVertical = '|';

        public const char DirectionHorizontal = '-';

        public const char ItemSeparator = ',';

        public const char SubLayoutStart = '(';

        public const char SubLayoutEnd = ')';

        public const char NameSeparatorNormal = ':';

        public const char NameSeparatorDefault = '!';

        public const char StackedContentPane = 's';

        public const char TabbedContentPane = 't';

        #endregion

        #region Productions

        /// <summary>
        /// Each member's ToString text is the name under which the constructor registers that
        /// production.
        /// </summary>
        public enum Productions
        {
            // General
            Input,

            LayoutItems,

            LayoutItem,

            Size,

            LayoutPane,

            ContentPane,

            StackedContentPane,

            TabbedContentPane,

            Divider,

            NameSeparator,

            Label,

            Direction,

            LayoutItemDivider
        }
        #endregion

        #region Public Members

        /// <summary>
        /// These are the keys of the dictionary that Decode returns, and each key equals its own
        /// property name.
        /// </summary>
        public static string DecodeKeyName
        {
            get { return "DecodeKeyName"; }
        }

        public static string DecodeKeyIndex
        {
            get { return "DecodeKeyIndex"; }
        }

        /// <summary>
        /// Every enum member is present in productionNames, so any defined value resolves; for
        /// example, Name(Productions.Size) gives "Size".
        /// </summary>
        public static string Name(Productions production)
        {
            return productionNames[production];
        }

        #endregion

        #region Constructors

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Additions keeping in line with current pattern")]
        public LayoutParser()
        {
            // Example: "100,50|10:a,2,20:b" has width 100, height 50 and direction '|', then items
            // "10:a" and "20:b" with a divider of size 2 between them. No separator comes between
            // height and direction.
            Add(
                Name(Productions.Input),
                state => state + Named(Name(Productions.Size), "width") + ',' + Named(Name(Productions.Size), "height") + Name(Productions.Direction) + Name(Productions.LayoutItems) + EndOfContent);

            // Items and dividers share one index sequence under the LayoutItem prefix. The first
            // item is [0], and loop pass n adds divider [2n+1] and item [2n+2], so pass 0 gives
            // [1] and [2] and pass 1 gives [3] and [4]. Items therefore have even indices and
            // dividers odd ones.
            Add(
                Name(Productions.LayoutItems),
                state => state + Named(Name(Productions.LayoutItem), Encode(Name(Productions.LayoutItem), 0))
                + Looped((loopedState, loopIndex) => loopedState + ',' + Named(Name(Productions.LayoutItemDivider), Encode(Name(Productions.LayoutItem), (loopIndex * 2) + 1)) + ',' + Named(Name(Productions.LayoutItem), Encode(Name(Productions.LayoutItem), (loopIndex * 2) + 2))));

            // ContentPane and LayoutPane both begin with a size and differ only at the next
            // character, a name separator versus '('. The stacked and tabbed forms start with a
            // letter, which a size cannot.
            Add(
                Name(Productions.LayoutItem),
                state => state + FirstMatched(Name(Productions.ContentPane), Name(Productions.LayoutPane), Name(Productions.StackedContentPane), Name(Productions.TabbedContentPane)));

            // A sub-layout has its own size and items but no direction of its own, and its items
            // may themselves be sub-layouts, so layouts nest to any depth.
            Add(
                Name(Productions.LayoutPane),
                state => state + Name(Productions.Size) + '(' + Name(Productions.LayoutItems) + ')');

            Add(
                Name(Productions.ContentPane),
                state => state + Name(Productions.Size) + Name(Productions.NameSeparator) + Name(Productions.Label));

            Add(
                Name(Productions.StackedContentPane),
                state => state + 's' + Name(Productions.Size) + Name(Productions.NameSeparator) + Name(Productions.Label));

            Add(
                Name(Productions.TabbedContentPane),
                state => state + 't' + Name(Productions.Size) + Name(Productions.NameSeparator) + Name(Productions.Label));

            Add(
                Name(Productions.LayoutItemDivider),
                state => state + Name(Productions.Divider));

            Add(
                Name(Productions.Divider),
                state => state + Name(Productions.Size));

            Add(
                Name(Productions.NameSeparator),
                state => state + nameSeparatorRegex);

            Add(
                Name(Productions.Size),
                state => state + sizeRegex);

            Add(
                Name(Productions.Label),
                state => state + labelRegex);

            Add(
                Name(Productions.Direction),
                state => state + directionRegex);
        }

        #endregion

        #region Parser Overrides

        public override IResult Parse(string input)
        {
            var initialCursor = new Cursor(input);
            return ExecuteProduction(Name(Productions.Input), initialCursor);
        }

        /// <summary>
        /// The identifier at the end of the name is taken, along with an optional bracketed index.
        /// "LayoutItem[2]" gives name "LayoutItem" and index "2", and "Size" gives index "" because
        /// the unmatched group's Value is empty. A name not ending in an identifier or bracketed
        /// index yields an empty dictionary.
        /// </summary>
        public override IDictionary<string, string> Decode(string encodedName)
        {
            var match = decoderRegex.Match(encodedName);
            if (!match.Success)
            {
                return new Dictionary<string, string>();
            }

            var items = new[]
                            {
                                Tuple.Create(DecodeKeyName, match.Groups[1].Value),
                                Tuple.Create(DecodeKeyIndex, match.Groups[3].Value)
                            };

            return items.ToDictionary(x => x.Item1, x => x.Item2);
        }

        #endregion

        #region Private Members

        private static string Encode(string production, int index)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", production, index);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A size is 0, or an integer with an optional minus sign, no leading zero and an optional
        /// decimal fraction, such as -3 or 12.5.
        /// </summary>
        private static readonly Regex sizeRegex = new Regex(@"(0|-?[1-9][0-9]*(\.[0-9]+)?)", RegexOptions.Compiled);

        private static readonly Regex labelRegex = new Regex(@"[A-Za-z_][0-9A-Za-z_]*", RegexOptions.Compiled);

        private static readonly Regex directionRegex = new Regex(@"[-|]", RegexOptions.Compiled);

        private static readonly Regex nameSeparatorRegex = new Regex(@"[:!]", RegexOptions.Compiled);

        private static readonly Dictionary<Productions, string> productionNames =
            Enum.GetValues(typeof(Productions)).Cast<Productions>().ToDictionary(x => x, x => x.ToString());

        private static readonly Regex decoderRegex = new Regex(@"([A-Za-z_][A-Za-z0-9_]*)(\[(\d+)\])?$", RegexOptions.Compiled);

        #endregion

        #region Parser Analyzers

        /// <summary>
        /// Only the name part is compared, so "LayoutItem[4]" counts as LayoutItem whatever its
        /// index. The name must decode, because the empty dictionary Decode gives otherwise has no
        /// name key and the indexer throws KeyNotFoundException.
        /// </summary>
        private bool IsName(IResult result, Productions production)
        {
            return Decode(result.EncodedName)[DecodeKeyName] == Name(production);
        }

        public bool IsLayoutItems(IResult result)
        {
            return IsName(result, Productions.LayoutItems);
        }

        public bool IsLayoutItem(IResult result)
        {
            return IsName(result, Productions.LayoutItem);
        }

        public bool IsLayoutPane(IResult result)
        {
            return IsName(result, Productions.LayoutPane);
        }

        public bool IsContentPane(IResult result)
        {
            return IsName(result, Productions.ContentPane);
        }

        public bool IsStackedContentPane(IResult result)
        {
            return IsName(result, Productions.StackedContentPane);
        }

        public bool IsTabbedContentPane(IResult result)
        {
            return IsName(result, Productions.TabbedContentPane);
        }

        public bool IsDivider(IResult result)
        {
            return IsName(result, Productions.Divider);
        }

        #endregion
    }
}
