// Stand-in for Crosstales' Bad Word Filter: masks, whole word and in any case, the words of a short list it keeps.
using System.Text.RegularExpressions;

namespace Crosstales.BWF.Manager
{
    public class BadWordManager
    {
        static readonly Regex s_badWords = new Regex(@"\b(damn|hell|crap|bastard|idiot)\b", RegexOptions.IgnoreCase);

        public static string ReplaceAll(string text)
        {
            return s_badWords.Replace(text, match => new string('*', match.Length));
        }
    }
}
