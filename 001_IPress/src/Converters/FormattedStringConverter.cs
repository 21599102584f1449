/*
 * Turns a string with lightweight markup into a Xamarin.Forms FormattedString for binding. Convert
 * first replaces each line-break tag with Environment.NewLine, then walks the string once,
 * alternating plain and bold runs: IsControlSymbol decides which kind starts at the current index,
 * and NextStartIndex or NextClosingIndex finds where it ends. Each run becomes one Span, and
 * non-string values pass through unchanged.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IPress.Converters
{
    /// <summary>
    /// Implements a <see cref="IValueConverter" />. converting strings into <see cref="FormattedString" />s.
    /// </summary>
    public class FormattedStringConverter : IValueConverter
    {
        /// <summary>
        /// Tag comparisons in the helpers ignore case, so "&lt;B&gt;" and "&lt;/B&gt;" match too.
        /// </summary>
        private readonly string startSymbol = "<b>";
        private readonly string endSymbol = "</b>";
        private readonly string lineBreakSymbol = "<br>";
        
        public FormattedStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is string))
            {
                return value;
            }

            int startIndex;
            int endIndex;

            string s = (string)value;   
            s = s.Replace(lineBreakSymbol, Environment.NewLine);
                      
            List<Span> spans = new List<Span>();

            // The endIndex from one pass becomes the next startIndex, and -1 ends the loop; for
            // "a<b>x</b>c" this yields spans "a", bold "x", then "c".
            for (startIndex = 0; startIndex != -1; startIndex = endIndex)
            {
                Span span = new Span();

                if (IsControlSymbol(startIndex, s))
                {
                    endIndex = NextClosingIndex(startIndex, s);
                    if (endIndex == -1)
                    {
                        // An unclosed bold tag makes the rest of the string bold.
                        endIndex = s.Length;
                    }

                    // Text lies between the end of the opening tag and the closing tag; in the
                    // example, start 1 and closing index 5 give Substring(4, 1), which is "x".
                    span.Text = s.Substring(startIndex + startSymbol.Length, endIndex - startIndex - startSymbol.Length);
                    span.FontAttributes = FontAttributes.Bold;

                    endIndex += endSymbol.Length;
                    // Steps past the closing tag, and reaching the string's end stops the loop.
                    if (endIndex >= s.Length)
                    {
                        endIndex = -1;
                    }
                }
                else
                {
                    endIndex = NextStartIndex(startIndex, s);
                    // With no further bold tag the plain run reaches the end; an empty input
                    // produces one empty span here.
                    int length = endIndex != -1 ? endIndex - startIndex : s.Length - startIndex;

                    span.Text = s.Substring(startIndex, length);
                }

                spans.Add(span);
            }

            FormattedString result = new FormattedString();
            foreach (Span span in spans)
            {
                result.Spans.Add(span);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private bool IsControlSymbol(int i, string s)
        {
            if (i + startSymbol.Length > s.Length)
            {
                return false;
            }

            return s.Substring(i, startSymbol.Length).Equals(startSymbol, StringComparison.InvariantCultureIgnoreCase);
        }

        private int NextStartIndex(int i, string s)
        {
            if (i + 1 >= s.Length)
            {
                return -1;
            }

            return s.IndexOf(startSymbol, i, StringComparison.InvariantCultureIgnoreCase);
        }


        private int NextClosingIndex(int i, string s)
        {
            if (i + 1 >= s.Length)
            {
                return -1;
            }

            return s.IndexOf(endSymbol, i, StringComparison.InvariantCultureIgnoreCase);
        }

    }
}
