/*
 * Wraps an input string and an offset so a parser can test a literal or a regular expression at
 * the current offset. A successful match returns a result that points at a new cursor further
 * along, and the cursor it was called on keeps its position.
 */
namespace ElleLix.Visualization.Layout.Model.Parser
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal sealed class Cursor : ICursor
    {
        public Cursor(string content)
            : this(content, 0)
        {
        }

        private Cursor(string content, int position)
        {
            Content = content;
            Position = position;
        }

        public string Content { get; private set; }

        public int Position { get; private set; }

        public IResult Match(char literal, string name)
        {
            return Match(literal.ToString(), name);
        }

        public IResult Match(string literal, string name)
        {
            if (string.IsNullOrEmpty(literal))
                return Result.Error("Invalid literal passed to Match", this);

            // Bounds check before Substring, which would otherwise throw; e.g. Content "abc" at
            // Position 2 with literal "cd" needs 2 + 2 = 4 > 3 characters and yields an error.
            if (Position + literal.Length > Content.Length)
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "Tried to match \"{0}\" beyond end of input", literal), this);

            string potentialMatch = Content.Substring(Position, literal.Length);
            if (potentialMatch != literal)
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "No match for \"{0}\"", literal), this);

            return Result.Create(name, this, new Cursor(Content) { Position = Position + literal.Length });
        }

        public IResult Match(Regex expression, string name)
        {
            if (expression == null)
                return Result.Error("Invalid expression passed to Match", this);

            // Regex.Match(string, int) searches forward from Position, so a match found later in
            // the input is rejected below; only a match starting exactly at Position counts, and a
            // zero-length match still succeeds without advancing.
            Match regexMatch = expression.Match(Content, Position);

            if (!regexMatch.Success || regexMatch.Index != Position)
                return Result.Error(string.Format(CultureInfo.InvariantCulture, "No match for Regex(\"{0}\")", expression.ToString()), this);

            return Result.Create(name, this, new Cursor(Content, Position + regexMatch.Groups[0].Length));
        }
    }
}
