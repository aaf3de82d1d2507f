/*
 * Case-insensitive substring helpers, used to match registry entries against a program's name
 * parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HeliconFocusPlugin
{

    public static class StringExtensions
    {
        /// <summary>
        /// An empty list of substrings yields true, because All holds vacuously.
        /// </summary>
        public static bool ContainsAllSubStrings(this string argString, IEnumerable<string> argSubStrings) =>
            argSubStrings.All(subString => argString.Contains(subString, StringComparison.InvariantCultureIgnoreCase));
        /// <summary>
        /// When the source is null, the lifted comparison of a null int against zero is false, so
        /// the result is false and no exception is thrown.
        /// </summary>
        public static bool Contains(this string argSource, string argCheck, StringComparison argComp) => argSource?.IndexOf(argCheck, argComp) >= 0;

    }
}
