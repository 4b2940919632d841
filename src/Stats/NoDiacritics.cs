using System.Globalization;
using System.Text;

namespace SolriLix.Stats
{
    public class NoDiacritics
    {
        /// <summary>
        /// Drops the tone marks and accents of Latin letters ("nǚ" gives "nu", "été" gives "ete");
        /// every other character, Chinese included, is kept as it is.
        /// </summary>
        public string ToString(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                // Latin letters with marks lie below U+0250 or in Latin Extended Additional.
                if (c >= 0x250 && (c < 0x1E00 || c > 0x1EFF))
                {
                    sb.Append(c);
                    continue;
                }
                foreach (char d in c.ToString().Normalize(NormalizationForm.FormD))
                {
                    if (CharUnicodeInfo.GetUnicodeCategory(d) != UnicodeCategory.NonSpacingMark)
                    {
                        sb.Append(d);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
