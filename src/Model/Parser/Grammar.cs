/*
 * Base class for recursive-descent grammars built from named productions. A derived grammar
 * registers each production with Add, often as a lambda that chains steps onto a FluentHelper with
 * the + operators, and ExecuteProduction looks the production up and runs it against an ICursor. A
 * FluentHelper records each step's IResult in order, tracks the cursor reached so far and a
 * success flag, and stops running plain steps once one fails. The small helper classes returned by
 * Production, Literal, Optional, FirstMatched and Looped only carry arguments, so that the
 * matching + overload can decide how to match them. The children of a production's result are its
 * recorded results that have a non-empty EncodedName.
 */
namespace ElleLix.Visualization.Layout.Model.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    internal abstract class Grammar : IGrammar
    {
        /// <summary>
        /// One shared marker instance; the EndOfContentHelper + overload only checks it for null,
        /// so it carries no data.
        /// </summary>
        private static readonly EndOfContentHelper endOfContent = new EndOfContentHelper();

        /// <summary>
        /// Maps a production name to the function that runs it; the function receives this grammar,
        /// the name to report the result under, and the starting cursor.
        /// </summary>
        private readonly Dictionary<string, Func<Grammar, string, ICursor, IResult>> productions =
            new Dictionary<string, Func<Grammar, string, ICursor, IResult>>();

        protected Grammar()
        {
        }

        protected static EndOfContentHelper EndOfContent
        {
            get { return endOfContent; }
        }

        public abstract IDictionary<string, string> Decode(string encodedName);

        public abstract IResult Parse(string input);

        /// <summary>
        /// With no name given, ExecuteProduction later falls back to the production's own name.
        /// </summary>
        protected static ProductionMatchHelper Production(string target)
        {
            return Production(target, string.Empty);
        }

        protected static ProductionMatchHelper Production(string target, string name)
        {
            return ProductionMatchHelper.Create(target, name);
        }

        /// <summary>
        /// Same as Production(target, name). For productions registered through the fluent Add, the
        /// result is created under name instead of target, e.g. Named("Number", "Width") runs
        /// Number but labels its result Width.
        /// </summary>
        protected static ProductionMatchHelper Named(string target, string name)
        {
            return Production(target, name);
        }

        [SuppressMessage(
            "Microsoft.Naming", 
            "CA1704:IdentifiersShouldBeSpelledCorrectly", 
            MessageId = "c", 
            Justification = "'c' is a sufficient parameter name here.")]
        protected static LiteralMatchHelper Literal(char c)
        {
            return Literal(c.ToString(CultureInfo.InvariantCulture), string.Empty);
        }

        [SuppressMessage(
            "Microsoft.Naming", 
            "CA1704:IdentifiersShouldBeSpelledCorrectly", 
            MessageId = "c", 
            Justification = "'c' is a sufficient parameter name here.")]
        protected static LiteralMatchHelper Literal(char c, string name)
        {
            return Literal(c.ToString(CultureInfo.InvariantCulture), name);
        }

        protected static LiteralMatchHelper Literal(string text)
        {
            return Literal(text, string.Empty);
        }

        protected static LiteralMatchHelper Literal(string text, string name)
        {
            return LiteralMatchHelper.Create(text, name);
        }

        /// <summary>
        /// Each id becomes an unnamed ProductionMatchHelper. The Select query is stored unevaluated
        /// by FirstMatchedHelper.Create, so it runs again each time the alternatives are
        /// enumerated.
        /// </summary>
        protected static FirstMatchedHelper FirstMatched(params string[] productions)
        {
            return FirstMatchedHelper.Create(productions.Select(id => Production(id)));
        }

        /// <summary>
        /// The callback receives a fresh FluentHelper named name and started at the current cursor;
        /// its chain is kept only when it succeeds and advances.
        /// </summary>
        protected static OptionalCallbackMatchHelper Optional(string name, Func<FluentHelper, FluentHelper> target)
        {
            return OptionalCallbackMatchHelper.Create(name, target);
        }

        protected static OptionalProductionMatchHelper Optional(string production)
        {
            return Optional(production, string.Empty);
        }

        protected static OptionalProductionMatchHelper Optional(string production, string name)
        {
            return OptionalProductionMatchHelper.Create(production, name);
        }

        /// <summary>
        /// init is the first value passed to call, and next derives the following value after each
        /// successful iteration. The returned helper keeps its counter between uses, so one
        /// instance reused later resumes where it stopped.
        /// </summary>
        protected static ILoopedMatchHelper Looped<T>(T init, Func<T, T> next, Func<FluentHelper, T, FluentHelper> call)
            where T : struct
        {
            return GenericLoopedMatchHelper<T>.Create(init, next, call);
        }

        /// <summary>
        /// Counts up by one: Looped(1, call) invokes call with 1, 2, 3 and so on until an iteration
        /// fails.
        /// </summary>
        protected static ILoopedMatchHelper Looped(int init, Func<FluentHelper, int, FluentHelper> call)
        {
            return Looped(init, n => n + 1, call);
        }

        /// <summary>
        /// Starts the count at 0.
        /// </summary>
        protected static ILoopedMatchHelper Looped(Func<FluentHelper, int, FluentHelper> call)
        {
            return Looped(0, call);
        }

        /// <summary>
        /// Registering a name twice keeps the first target; the second call is ignored without
        /// error.
        /// </summary>
        protected void Add(string production, Func<Grammar, string, ICursor, IResult> target)
        {
            if (productions.ContainsKey(production))
                return;

            productions.Add(production, target);
        }

        /// <summary>
        /// Wraps a fluent definition. Each run starts a new FluentHelper at the given cursor under
        /// the effective name, and the production's value is the chain's final Result.
        /// </summary>
        protected void Add(string production, Func<FluentHelper, FluentHelper> target)
        {
            Add(production, (grammar, name, cursor) => target(FluentHelper.Create(grammar, name, cursor)).Result);
        }

        protected IResult ExecuteProduction(string production, ICursor cursor)
        {
            return ExecuteProduction(production, cursor, string.Empty);
        }

        /// <summary>
        /// A null cursor and an unknown production both return an error result instead of throwing;
        /// neither error is given a cursor.
        /// </summary>
        protected IResult ExecuteProduction(string production, ICursor cursor, string name)
        {
            if (cursor == null)
            {
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "Invalid ICursor calling {0}", production));
            }

            Func<Grammar, string, ICursor, IResult> target;
            if (!productions.TryGetValue(production, out target))
            {
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "Invalid production: {0}", production));
            }

            // An empty name means the production name is used, so ExecuteProduction("Value", c)
            // reports under Value while ExecuteProduction("Value", c, "Left") reports under Left.
            return target(this, !string.IsNullOrEmpty(name) ? name : production, cursor);
        }

        protected IResult ExecuteProduction(string production, IResult result)
        {
            return ExecuteProduction(production, result, string.Empty);
        }

        /// <summary>
        /// Continues parsing where a previous result ended by running production from result.End.
        /// </summary>
        protected IResult ExecuteProduction(string production, IResult result, string name)
        {
            if (result == null)
            {
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "Invalid IResult calling {0}", production));
            }

            return ExecuteProduction(production, result.End, name);
        }

        /// <summary>
        /// Accumulates one sequence of matches for a single production run. The + operators mutate
        /// and return the same instance, so a chain like helper + '(' + "Expr" + ')' works on one
        /// object, matching a literal, then a production, then a literal.
        /// </summary>
        protected sealed class FluentHelper
        {
            private readonly Grammar grammar;

            /// <summary>
            /// cursorStart stays fixed as the production's start; cursorEnd moves to the End of
            /// each recorded result.
            /// </summary>
            private readonly ICursor cursorStart;
            private readonly string production;

            /// <summary>
            /// Holds every step's result in order, successes and failures alike; Append replaces
            /// the list with a concatenated copy.
            /// </summary>
            private List<IResult> results = new List<IResult>();
            private ICursor cursorEnd;

            /// <summary>
            /// Cleared by a failing step; Then skips further steps while it is false.
            /// </summary>
            private bool success = true;

            private FluentHelper(Grammar grammar, string production, ICursor cursor)
            {
                this.grammar = grammar;
                this.cursorStart = this.cursorEnd = cursor;
                this.production = production;
            }

            /// <summary>
            /// Recomputed on every read. On failure the error wraps the last recorded result, or
            /// null if nothing was recorded. On success the result spans cursorStart to cursorEnd
            /// and keeps only results with a non-empty EncodedName as children.
            /// </summary>
            public IResult Result
            {
                get
                {
                    if (!success)
                    {
                        return ElleLix.Visualization.Layout.Model.Parser.Result.Error(
                            string.Format(CultureInfo.InvariantCulture, "Production {0} failed", production),
                            results.LastOrDefault());
                    }

                    return ElleLix.Visualization.Layout.Model.Parser.Result.Create(
                        production,
                        cursorStart,
                        cursorEnd,
                        results.AsEnumerable().Where(r => !string.IsNullOrEmpty(r.EncodedName)));
                }
            }

            /// <summary>
            /// These + overloads return null when the left side is null, so a null carries through
            /// the rest of the chain. The LiteralMatchHelper overload instead returns the left side
            /// when either operand is null.
            /// </summary>
            public static FluentHelper operator +(FluentHelper leftHandSide, ILoopedMatchHelper rightHandSide)
            {
                if (leftHandSide == null)
                {
                    return null;
                }

                return leftHandSide.LoopedMatch(rightHandSide);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, OptionalProductionMatchHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                return leftHandSide.OptionalProductionMatch(rightHandSide.Target, rightHandSide.Name);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, OptionalCallbackMatchHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                return leftHandSide.OptionalCallbackMatch(rightHandSide.Name, rightHandSide.Target);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, FirstMatchedHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                return leftHandSide.FirstMatched(rightHandSide.Productions);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, ProductionMatchHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                return leftHandSide.ProductionMatch(rightHandSide.Target, rightHandSide.Name);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, string rightHandSide)
            {
                if (leftHandSide == null)
                {
                    return null;
                }

                return leftHandSide.ProductionMatch(rightHandSide);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, char rightHandSide)
            {
                if (leftHandSide == null)
                {
                    return null;
                }

                return leftHandSide.LiteralMatch(rightHandSide);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, LiteralMatchHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return leftHandSide;
                }

                return leftHandSide.LiteralMatch(rightHandSide.Text, rightHandSide.Name);
            }

            public static FluentHelper operator +(FluentHelper leftHandSide, System.Text.RegularExpressions.Regex rightHandSide)
            {
                if (leftHandSide == null)
                {
                    return null;
                }

                return leftHandSide.RegexMatch(rightHandSide);
            }

            /// <summary>
            /// Records nothing when cursorEnd sits at the end of the input. Otherwise it appends an
            /// error helper, which clears success through Append; e.g. content of length 5 with
            /// cursorEnd at 3 fails here.
            /// </summary>
            public static FluentHelper operator +(FluentHelper leftHandSide, EndOfContentHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                if (leftHandSide.cursorEnd.Content.Length != leftHandSide.cursorEnd.Position)
                {
                    var result = ElleLix.Visualization.Layout.Model.Parser.Result.Error(
                        string.Format(CultureInfo.InvariantCulture, "Expected End Of Content within '{0}'", leftHandSide.production),
                        leftHandSide.results.LastOrDefault());
                    // The error becomes the last entry, so Append takes success and cursorEnd from
                    // it.
                    return leftHandSide.Append(Error(leftHandSide.grammar, result));
                }

                return leftHandSide;
            }

            /// <summary>
            /// Ends a chain by turning the FluentHelper into its computed Result; the right operand
            /// is only checked for null.
            /// </summary>
            public static IResult operator +(FluentHelper leftHandSide, IResultHelper rightHandSide)
            {
                if (leftHandSide == null || rightHandSide == null)
                {
                    return null;
                }

                return leftHandSide.Result;
            }

            public static FluentHelper Create(Grammar grammar, string production, ICursor start)
            {
                return new FluentHelper(grammar, production, start);
            }

            /// <summary>
            /// Builds a helper whose only result is errorResult and whose cursor starts at that
            /// result's End; appending it to another helper makes that helper fail.
            /// </summary>
            public static FluentHelper Error(Grammar grammar, IResult errorResult)
            {
                return new FluentHelper(grammar, string.Empty, errorResult.End)
                {
                    results = { errorResult }
                };
            }

            public FluentHelper ProductionMatch(string production)
            {
                return ProductionMatch(production, string.Empty);
            }

            public FluentHelper ProductionMatch(string production, string name)
            {
                // The cursor is read when the step runs, not when ProductionMatch is called, so it
                // sees the position left by the previous step.
                return Then(() => grammar.ExecuteProduction(production, this.cursorEnd, name));
            }

            public FluentHelper LiteralMatch(char literal)
            {
                return LiteralMatch(literal, string.Empty);
            }

            public FluentHelper LiteralMatch(char literal, string name)
            {
                return Then(() => cursorEnd.Match(literal, name));
            }

            public FluentHelper LiteralMatch(string literal)
            {
                return LiteralMatch(literal, string.Empty);
            }

            public FluentHelper LiteralMatch(string literal, string name)
            {
                return Then(() => cursorEnd.Match(literal, name));
            }

            public FluentHelper RegexMatch(System.Text.RegularExpressions.Regex regex)
            {
                return RegexMatch(regex, string.Empty);
            }

            public FluentHelper RegexMatch(System.Text.RegularExpressions.Regex regex, string name)
            {
                return Then(() => cursorEnd.Match(regex, name));
            }

            /// <summary>
            /// Each iteration runs target on a fresh helper started at the current cursorEnd. A
            /// failing iteration is discarded rather than recorded, so zero successful iterations
            /// leave this helper unchanged. The loop ends only when an iteration's Result is an
            /// error.
            /// </summary>
            public FluentHelper LoopedMatch(ILoopedMatchHelper target)
            {
                if (target != null)
                {
                    while (true)
                    {
                        var result = target.Target(Create(grammar, this.production, this.cursorEnd));
                        if (result.Result.IsError)
                            break;

                        Append(result);
                        // Advances the counter only after a successful iteration, so each call
                        // gets the value after init that matches the number of completed
                        // iterations.
                        target.UpdateLoopController();
                    }
                }

                return this;
            }

            public FluentHelper OptionalMatch(FluentHelper sub)
            {
                // A sub-match is kept only if it succeeded and moved the cursor; failures and
                // zero-length matches are both dropped, so an optional part never fails the sequence.
                if (sub != null && sub.success && this.cursorEnd.Position != sub.cursorEnd.Position)
                {
                    Append(sub);
                }

                return this;
            }

            /// <summary>
            /// A null callback is a no-op. The sub-chain is named name, whereas
            /// OptionalProductionMatch reuses this helper's production name.
            /// </summary>
            public FluentHelper OptionalCallbackMatch(string name, Func<FluentHelper, FluentHelper> target)
            {
                if (target == null)
                {
                    return this;
                }

                return OptionalMatch(target(Create(grammar, name, cursorEnd)));
            }

            public FluentHelper OptionalProductionMatch(string production)
            {
                return OptionalProductionMatch(production, string.Empty);
            }

            public FluentHelper OptionalProductionMatch(string production, string name)
            {
                // Runs the production on a throwaway helper, so a failure there cannot clear this
                // helper's success flag.
                return OptionalMatch(Create(grammar, this.production, cursorEnd).ProductionMatch(production, name));
            }

            public FluentHelper FirstMatched(params string[] productions)
            {
                if (productions == null)
                {
                    return this;
                }

                return FirstMatched(productions.Select(p => ProductionMatchHelper.Create(p, string.Empty)));
            }

            /// <summary>
            /// Tries each alternative from the same cursorEnd, and the first one whose Result is
            /// not an error is appended and ends the search; e.g. if A fails and B succeeds, B is
            /// appended and C is never tried. If none match, every failed attempt is appended in
            /// order, so the last attempt's final result sets cursorEnd and clears success. An
            /// empty list changes nothing.
            /// </summary>
            public FluentHelper FirstMatched(IEnumerable<ProductionMatchHelper> productions)
            {
                if (productions != null)
                {
                    var priorAttempts = new List<FluentHelper>();
                    foreach (var alternative in productions)
                    {
                        var result = Create(grammar, this.production, this.cursorEnd) + alternative;
                        if (result.Result != null && !result.Result.IsError)
                        {
                            return Append(result);
                        }

                        priorAttempts.Add(result);
                    }

                    foreach (var attempt in priorAttempts)
                    {
                        Append(attempt);
                    }
                }

                return this;
            }

            /// <summary>
            /// Concatenates the other helper's raw results, unnamed ones included, then takes
            /// success and cursorEnd from the last entry of the combined list. Example: this holds
            /// [a ending at 2] and that holds [b ending at 4], which gives cursorEnd 4.
            /// </summary>
            private FluentHelper Append(FluentHelper that)
            {
                if (that != null && that.Result != null)
                {
                    results = results.Concat(that.results).ToList();
                    var last = results.Last();
                    success = !last.IsError;
                    cursorEnd = last.End;
                }

                return this;
            }

            /// <summary>
            /// Core step for plain matches; it runs only while success holds. A null result is not
            /// recorded and leaves cursorEnd alone, but it still counts as a failure.
            /// </summary>
            private FluentHelper Then(Func<IResult> resultFunc)
            {
                if (success && resultFunc != null)
                {
                    var result = resultFunc();

                    if (result != null)
                    {
                        results.Add(result);
                        cursorEnd = result.End;
                    }

                    success = result != null && !result.IsError;
                }

                return this;
            }
        }

        protected sealed class FirstMatchedHelper
        {
            /// <summary>
            /// The params overload copies into a list, while the IEnumerable overload stores the
            /// sequence itself, so a deferred query is re-run on each enumeration.
            /// </summary>
            public IEnumerable<ProductionMatchHelper> Productions { get; private set; }

            public static FirstMatchedHelper Create(params ProductionMatchHelper[] productions)
            {
                return new FirstMatchedHelper
                {
                    Productions = productions.ToList()
                };
            }

            public static FirstMatchedHelper Create(IEnumerable<ProductionMatchHelper> productions)
            {
                return new FirstMatchedHelper
                {
                    Productions = productions
                };
            }
        }

        /// <summary>
        /// Argument carrier for Optional(production, name); the + overload turns it into
        /// OptionalProductionMatch.
        /// </summary>
        protected sealed class OptionalProductionMatchHelper
        {
            public string Target { get; private set; }
            public string Name { get; private set; }

            public static OptionalProductionMatchHelper Create(string target)
            {
                return Create(target, string.Empty);
            }

            public static OptionalProductionMatchHelper Create(string target, string name)
            {
                return new OptionalProductionMatchHelper { Target = target, Name = name };
            }
        }

        /// <summary>
        /// Argument carrier for Optional(name, callback); the + overload turns it into
        /// OptionalCallbackMatch.
        /// </summary>
        protected sealed class OptionalCallbackMatchHelper
        {
            public string Name { get; private set; }

            public Func<FluentHelper, FluentHelper> Target { get; private set; }

            public static OptionalCallbackMatchHelper Create(string name, Func<FluentHelper, FluentHelper> target)
            {
                return new OptionalCallbackMatchHelper { Target = target, Name = name };
            }
        }

        /// <summary>
        /// Both delegates close over currentItem: Target passes its current value to the caller's
        /// function, and UpdateLoopController replaces it with next(currentItem). Example: with
        /// init 0 and n + 1, the first Target call sees 0 and after one update sees 1.
        /// </summary>
        protected sealed class GenericLoopedMatchHelper<T> : ILoopedMatchHelper where T : struct
        {
            private T currentItem;

            public GenericLoopedMatchHelper(T init, Func<T, T> next, Func<FluentHelper, T, FluentHelper> target)
            {
                currentItem = init;
                UpdateLoopController = () => currentItem = next(currentItem);
                Target = state => target(state, currentItem);
            }

            public Action UpdateLoopController { get; private set; }
            public Func<FluentHelper, FluentHelper> Target { get; private set; }

            public static ILoopedMatchHelper Create(T init, Func<T, T> next, Func<FluentHelper, T, FluentHelper> call)
            {
                return new GenericLoopedMatchHelper<T>(init, next, call);
            }
        }

        /// <summary>
        /// Names a production to run as one step; an empty Name means the production's own name is
        /// used for the result.
        /// </summary>
        protected sealed class ProductionMatchHelper
        {
            public string Target { get; private set; }
            public string Name { get; private set; }

            public static ProductionMatchHelper Create(string target, string name)
            {
                return new ProductionMatchHelper { Target = target, Name = name };
            }
        }

        /// <summary>
        /// Literal text plus a name; empty text makes Cursor.Match return an error, so that step
        /// fails.
        /// </summary>
        protected sealed class LiteralMatchHelper
        {
            public string Text { get; private set; }
            public string Name { get; private set; }

            public static LiteralMatchHelper Create(char c)
            {
                return Create(c.ToString(CultureInfo.InvariantCulture), string.Empty);
            }

            public static LiteralMatchHelper Create(char c, string name)
            {
                return Create(c.ToString(CultureInfo.InvariantCulture), name);
            }

            public static LiteralMatchHelper Create(string text)
            {
                return Create(text, string.Empty);
            }

            public static LiteralMatchHelper Create(string text, string name)
            {
                return new LiteralMatchHelper { Text = text, Name = name };
            }
        }

        /// <summary>
        /// Marker type that selects the end-of-input + overload; it has no members.
        /// </summary>
        protected sealed class EndOfContentHelper
        {
        }

        /// <summary>
        /// Marker type that selects the + overload yielding the chain's IResult.
        /// </summary>
        protected class IResultHelper
        {
        }

        /// <summary>
        /// LoopedMatch calls Target once per iteration and UpdateLoopController after each
        /// successful one.
        /// </summary>
        protected interface ILoopedMatchHelper
        {
            Action UpdateLoopController { get; }

            Func<FluentHelper, FluentHelper> Target { get; }
        }
    }
}
