/*
 * Splits camel-case text into space-separated words using two regex passes.
 */
using System.Text.RegularExpressions;

namespace SELRANEX.Net.Data.Enums
{
    public static class StringExtensions
    {
        public static string SplitCamelCase(this string str)
        {
            // The inner pass breaks a run of capitals before a capital-plus-lowercase pair, so
            // "HTMLParser" becomes "HTML Parser". The outer pass then breaks each
            // lowercase-to-non-lowercase boundary, so "KindgebondenBudget" becomes "Kindgebonden
            // Budget".
            return Regex.Replace(Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"), @"(\p{Ll})(\P{Ll})", "$1 $2");
        }
    }
}
