// Stand-in for the ElleLix visualization client's common library (ElleLix.Visualization.Client.Common),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The result of <see cref="INamingService.ValidateName"/>.
    /// </summary>
    public enum ValidateNameResult
    {
        Valid,
        EmptyName,

        /// <summary>
        /// The name is not an identifier, or another element has it.
        /// </summary>
        InvalidName
    }

    /// <summary>
    /// Generates and validates the names of elements.
    /// </summary>
    public interface INamingService
    {
        string GenerateDefaultName(string baseName);

        string GenerateDefaultName(string baseName, string[] extraNames);

        ValidateNameResult ValidateName(string name);
    }

    /// <summary>
    /// Names are identifiers; a name is taken when the given predicate says it is not free.
    /// </summary>
    public sealed class NamingService : INamingService
    {
        private static readonly Regex Identifier = new Regex("^[A-Za-z_][0-9A-Za-z_]*$");

        private readonly Func<string, bool> isFree;

        public NamingService(Func<string, bool> isFree)
        {
            this.isFree = isFree;
        }

        public string GenerateDefaultName(string baseName)
        {
            return this.GenerateDefaultName(baseName, new string[0]);
        }

        /// <summary>
        /// Returns the base name with the smallest number from 1 up whose name is free and not one of
        /// <paramref name="extraNames"/>.
        /// </summary>
        public string GenerateDefaultName(string baseName, string[] extraNames)
        {
            for (int i = 1; ; i++)
            {
                string name = baseName + i;
                if (this.isFree(name) && !extraNames.Contains(name, StringComparer.CurrentCultureIgnoreCase))
                {
                    return name;
                }
            }
        }

        public ValidateNameResult ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return ValidateNameResult.EmptyName;
            }

            return Identifier.IsMatch(name) && this.isFree(name) ? ValidateNameResult.Valid : ValidateNameResult.InvalidName;
        }
    }
}
