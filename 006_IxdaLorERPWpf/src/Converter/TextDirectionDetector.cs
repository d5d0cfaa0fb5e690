/*
 * Guesses whether text should be laid out right to left from its first Hebrew, Arabic or Latin
 * letter.
 */
using System.Windows;

namespace IxdaLor.ERP.Wpf.Converter
{
    public static class TextDirectionDetector
    {
        public static bool IsRightToLeft(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return true;

            foreach (char c in text)
            {
                // The first Hebrew or Arabic letter means right to left and the first Latin letter
                // means left to right; digits, spaces and punctuation are skipped, so "12 abc"
                // gives false.
                if ((c >= 0x0590 && c <= 0x08FF) || // Hebrew, Arabic ranges
                    (c >= 0xFB1D && c <= 0xFDFF) || // Arabic Presentation Forms-A
                    (c >= 0xFE70 && c <= 0xFEFC))   // Arabic Presentation Forms-B
                {
                    return true;
                }
                if ((c >= 0x0041 && c <= 0x005A) || // A-Z
                    (c >= 0x0061 && c <= 0x007A) || // a-z
                    (c >= 0x00C0 && c <= 0x02AF))   // Latin extended
                {
                    return false;
                }
            }

            // Blank text and text with no letters from these ranges count as right to left.
            return true; // Default to RTL
        }
    }
}
