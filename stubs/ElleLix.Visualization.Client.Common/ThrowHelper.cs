// Stand-in for the ElleLix visualization client's common library (ElleLix.Visualization.Client.Common),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common
{
    using System;

    /// <summary>
    /// Throws the standard exceptions for argument and state checks.
    /// </summary>
    public static class ThrowHelper
    {
        public static void ThrowIfArgumentNull(object argument, string paramName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public static void ThrowIfArgumentNullOrWhiteSpace(string argument, string paramName)
        {
            ThrowHelper.ThrowIfArgumentNull(argument, paramName);
            ThrowHelper.ThrowArgumentException(string.IsNullOrWhiteSpace(argument), paramName, "The value is empty.");
        }

        public static void ThrowIfArgumentOutOfRange(bool condition, string paramName)
        {
            if (condition)
            {
                throw new ArgumentOutOfRangeException(paramName);
            }
        }

        public static void ThrowArgumentException(bool condition, string paramName, string message)
        {
            if (condition)
            {
                throw new ArgumentException(message, paramName);
            }
        }

        public static void ThrowInvalidOperation(string message)
        {
            throw new InvalidOperationException(message);
        }
    }
}
