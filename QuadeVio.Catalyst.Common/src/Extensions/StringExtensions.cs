/*
 * Text helpers that shorten text at a word boundary and strip markup tags, test text against a
 * regular expression, and test for null or empty. As an extension method, the last one also works
 * on a null string.
 */
using System.Text.RegularExpressions;

namespace QuadeVio.Catalyst.Extensions
{
    /// <summary>
    /// String helper extensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Regex for stripping HTML/CSS tags
        /// 
        /// https://stackoverflow.com/questions/1732348/regex-match-open-tags-except-xhtml-self-contained-tags/1732454#1732454
        /// </summary>
        /// <param name="fullText">String with HTML, etc.</param>
        /// <param name="minimumNumberOfCharacters">The minimum number of chars to show before elipising</param>
        /// <returns>Truncated text with elipsis</returns>
        public static string TruncateTextWithElipsis(this string fullText, int minimumNumberOfCharacters)
        {
            string strippedAndTruncatedText;

            // if length is over the minimum required
            if (fullText.Length > minimumNumberOfCharacters)
            {
                // find the next (space) after the minimum number of characters
                var indexFound = fullText.IndexOf(" ", minimumNumberOfCharacters);
                // a space inside a tag moves the cut to just past that tag's closing bracket
                var tagOpen = indexFound > -1 ? fullText.LastIndexOf('<', indexFound) : -1;
                var tagClose = tagOpen > -1 ? fullText.IndexOf('>', indexFound) : -1;
                if (tagClose > -1 && fullText.LastIndexOf('>', indexFound) < tagOpen)
                {
                    indexFound = tagClose + 1;
                }
                // With no space at or after the minimum, the text stays whole and gets no
                // ellipsis; "Hello world" with 5 finds the space at 5 and gives "Hello...". A
                // negative minimum makes IndexOf throw.
                strippedAndTruncatedText = indexFound > -1 ? fullText.Substring(0, indexFound) + "..." : fullText;
            }
            else
            {
                strippedAndTruncatedText = fullText;
            }

            // strip the string of tags
            Regex regex = new Regex("<[^>]+>", RegexOptions.IgnoreCase);
            // Truncation runs first, so the length counted includes tag text. Each tag becomes a
            // space so the words on either side stay apart, and Trim removes spaces left at the
            // ends.
            strippedAndTruncatedText = regex.Replace(strippedAndTruncatedText, " ");

            return strippedAndTruncatedText.Trim();
        }

        /// <summary>
        /// Returns whether or not the input matches the input
        /// pattern
        /// </summary>
        /// <param name="input">The text to validate</param>
        /// <param name="matchPattern">The regex pattern</param>
        /// <returns>Input string ignoring case and whitespace matches the regex pattern</returns>
        public static bool MatchesRegex(this string input, string matchPattern)
        {
            // IgnorePatternWhitespace makes unescaped spaces in the pattern ignored and lets #
            // start a comment; whitespace in the input is still matched as usual. A null input or
            // pattern throws ArgumentNullException.
            return Regex.IsMatch(input, matchPattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Tests a string for null or empty
        /// </summary>
        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);
    }
}
