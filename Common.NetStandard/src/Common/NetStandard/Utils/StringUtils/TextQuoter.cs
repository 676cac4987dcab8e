/*
 * Wraps text in quotes so that runs of double quotes sit inside single quotes and all other
 * characters sit inside double quotes, joining the pieces end to end; null or empty input is
 * returned unchanged.
 */
using System.Text;

namespace Common.NetStandard.Utils.StringUtils
{
    public static class TextQuoter
    {
        const char TEXT_CLOSURE = '\u0022';
        const char SPEC_CLOSURE = '\'';
        const char CLOSURE_TOGGLER = (char)(TEXT_CLOSURE ^ SPEC_CLOSURE);

        public static string QuoteText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var prevChCanonical = text[0];
            var actualQuote = (prevChCanonical == TEXT_CLOSURE) ? SPEC_CLOSURE : TEXT_CLOSURE;
            var b = new StringBuilder();
            b.Append(actualQuote);
            b.Append(prevChCanonical);
            for (var i = 1; i < text.Length; i++)
            {
                prevChCanonical = text[i];                
                if ((actualQuote == TEXT_CLOSURE && prevChCanonical == TEXT_CLOSURE) ||
                    (actualQuote != TEXT_CLOSURE && prevChCanonical != TEXT_CLOSURE)
                   )
                {
                    b.Append(actualQuote);

                    // The toggler is the two quote codes XORed together, so XOR with it swaps one
                    // quote for the other. For example, ab"c becomes "ab"'"'"c".
                    actualQuote ^= CLOSURE_TOGGLER;

                    b.Append(actualQuote);
                }
                b.Append(prevChCanonical);
            }
            b.Append(actualQuote);
            return b.ToString();
        }
    }
}
