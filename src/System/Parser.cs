/*
 * Parses an int from a string, returning defaultValue (0 if omitted) when parsing fails.
 */
namespace System
{
    public static class Parser
    {
        public static int ParseInt(this string str, int defaultValue = 0)
        {
            int val;
            return (int.TryParse(str, out val)) ? val : defaultValue;
        }
    }
}
