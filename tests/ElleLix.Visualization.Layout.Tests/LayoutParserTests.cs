/*
 * Drives the library's internal layout parser and grammar helpers through reflection. A parser
 * instance is created, and text is fed either to its Parse method or to a rule assembled by hand.
 * The resulting match tree is then read by name and by token. Run mimics a rule by creating a
 * FluentHelper state over a Cursor and adding each part with the + operator, in argument order.
 * Find, IsError and Token read the result's indexer and properties by name.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ElleLix.Visualization.Client.Common;
using Xunit;

namespace ElleLix.Visualization.Layout.Tests
{
    /// <summary>
    /// The layout text grammar and the rule parts a grammar is written with. The parser types are
    /// internal and are reached through reflection, for the reason given on LayoutSchemaTests.
    /// </summary>
    public class LayoutParserTests
    {
        private static readonly Assembly Library = typeof(SchemaHelper).Assembly;

        private static readonly Type GrammarType = Library.GetType("ElleLix.Visualization.Layout.Model.Parser.Grammar");

        private static readonly Type FluentHelper = GrammarType.GetNestedType("FluentHelper", BindingFlags.NonPublic);

        /// <summary>
        /// Passing true lets Activator use a non-public constructor; the one instance serves both
        /// Parse and Run within a test.
        /// </summary>
        private readonly object parser = Activator.CreateInstance(Library.GetType("ElleLix.Visualization.Layout.Model.LayoutParser"), true);

        [Fact]
        public void Parse_Summary_FindsNestedResultsInPreorder()
        {
            var result = this.parser.GetType().GetMethod("Parse").Invoke(this.parser, new object[] { "800,600|400!Pane1,1,399:Pane2" });

            Assert.False(IsError(result));
            Assert.Equal("399:Pane2", Token(Find(result, "LayoutItem[2]")));
            Assert.Equal("Pane1", Token(Find(result, "Label")));
        }

        [Fact]
        public void NamedParts_KeepTheirNames()
        {
            // FirstMatchedHelper.Create takes an array typed as ProductionMatchHelper, so a
            // one-element typed array is built rather than an object[]. The asserts check that the
            // name given to Optional, Literal and the first-match wrapper is the name the match is
            // found under.
            var alternatives = Array.CreateInstance(GrammarType.GetNestedType("ProductionMatchHelper", BindingFlags.NonPublic), 1);
            alternatives.SetValue(Helper("Production", "Size", "width"), 0);
            var firstMatched = GrammarType.GetNestedType("FirstMatchedHelper", BindingFlags.NonPublic)
                .GetMethod("Create", new[] { alternatives.GetType() })
                .Invoke(null, new object[] { alternatives });

            Assert.Equal("800", Token(Find(this.Run("800", Helper("Optional", "Size", "width")), "width")));
            Assert.Equal("800", Token(Find(this.Run("800", Helper("Literal", "800", "width")), "width")));
            Assert.Equal("800", Token(Find(this.Run("800", firstMatched), "width")));
        }

        [Fact]
        public void OptionalSequence_FailingAfterItsFirstStep_IsSkipped()
        {
            var state = Expression.Parameter(FluentHelper);
            // Compiles state + '8' + 'x' into a Func over FluentHelper, so on "8y" the sequence
            // matches '8' and then fails at 'y'. The parts added after the optional then consume
            // "8y" from the start, giving that whole token.
            var sequence = Expression.Lambda(
                typeof(Func<,>).MakeGenericType(FluentHelper, FluentHelper),
                Expression.Add(Expression.Add(state, Expression.Constant('8')), Expression.Constant('x')),
                state).Compile();

            var result = this.Run("8y", Helper("Optional", "digits", sequence), '8', 'y');

            Assert.False(IsError(result));
            Assert.Equal("8y", Token(result));
        }

        private static object Helper(string name, params object[] args)
        {
            // Finds the non-public static overload whose parameters match the runtime types of
            // args, so a string selects a string overload and the compiled lambda selects one
            // taking its Func type.
            return GrammarType.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static, null, args.Select(a => a.GetType()).ToArray(), null)
                .Invoke(null, args);
        }

        /// <summary>
        /// Runs "state + part + part ...", as a rule of a grammar does, from the start of the input.
        /// </summary>
        private object Run(string input, params object[] parts)
        {
            var cursor = Activator.CreateInstance(Library.GetType("ElleLix.Visualization.Layout.Model.Parser.Cursor"), input);
            var state = FluentHelper.GetMethod("Create").Invoke(null, new[] { this.parser, "Rule", cursor });
            foreach (var part in parts)
            {
                // The operator overload is chosen by whether its second parameter accepts the
                // part; Single throws if none or more than one does.
                state = FluentHelper.GetMethods()
                    .Single(m => m.Name == "op_Addition" && m.GetParameters()[1].ParameterType.IsInstanceOfType(part))
                    .Invoke(null, new[] { state, part });
            }

            return FluentHelper.GetProperty("Result").GetValue(state);
        }

        private static object Find(object result, string encodedName)
        {
            return result.GetType().GetProperty("Item").GetValue(result, new object[] { encodedName });
        }

        private static bool IsError(object result)
        {
            return (bool)result.GetType().GetProperty("IsError").GetValue(result);
        }

        private static string Token(object result)
        {
            Assert.NotNull(result);
            return (string)result.GetType().GetProperty("Token").GetValue(result);
        }
    }
}
