// Stand-in for the RTLService text library: lays out right-to-left (Arabic) text for a UI element that
// draws left to right. ConvertWordWrap wraps the text to the element's width, then reverses each line
// (numbers keep their digit order) and can write the digits as Arabic-Indic digits.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RTLService
{
    public class RTL
    {
        public enum NumberFormat { Hindu }

        // width: element width in pixels. A character is taken as half the font size wide, so a line
        // holds width / (fontSize * 0.5) characters; the font itself and the style are not measured.
        // showTashkeel false drops the Arabic short-vowel marks (U+064B..U+0652).
        public static string ConvertWordWrap(string text, int width, Font font, int fontSize, FontStyle style, NumberFormat numberFormat, bool showTashkeel)
        {
            int lineLength = (int)(width / (fontSize * 0.5f));
            if (lineLength < 1)
                lineLength = 1;

            List<string> lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
                Wrap(paragraph, lineLength, lines);

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < lines.Count; i++)
            {
                if (i > 0)
                    result.Append('\n');
                result.Append(RightToLeft(lines[i], numberFormat, showTashkeel));
            }
            return result.ToString();
        }

        // Greedy word wrap in reading order; a word longer than a line is cut.
        private static void Wrap(string paragraph, int lineLength, List<string> lines)
        {
            string line = "";
            foreach (string word in paragraph.Split(' '))
            {
                string rest = word;
                while (rest.Length > lineLength)
                {
                    if (line.Length > 0)
                        lines.Add(line);
                    lines.Add(rest.Substring(0, lineLength));
                    rest = rest.Substring(lineLength);
                    line = "";
                }
                if (line.Length == 0)
                    line = rest;
                else if (line.Length + 1 + rest.Length <= lineLength)
                    line += " " + rest;
                else
                {
                    lines.Add(line);
                    line = rest;
                }
            }
            lines.Add(line);
        }

        // The line's characters in reverse order, except that each run of digits keeps its order.
        private static string RightToLeft(string line, NumberFormat numberFormat, bool showTashkeel)
        {
            StringBuilder result = new StringBuilder(line.Length);
            int i = line.Length - 1;
            while (i >= 0)
            {
                char c = line[i];
                if (char.IsDigit(c))
                {
                    int start = i;
                    while (start > 0 && char.IsDigit(line[start - 1]))
                        start--;
                    for (int j = start; j <= i; j++)
                        result.Append(numberFormat == NumberFormat.Hindu && line[j] >= '0' && line[j] <= '9' ? (char)('\u0660' + (line[j] - '0')) : line[j]);
                    i = start - 1;
                    continue;
                }
                if (showTashkeel || c < '\u064B' || c > '\u0652')
                    result.Append(c);
                i--;
            }
            return result.ToString();
        }
    }
}
