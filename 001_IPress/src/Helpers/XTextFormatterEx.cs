using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;

namespace IPress.Helpers
{
    /// <summary>
    /// PdfSharpCore's <see cref="XTextFormatter"/> with PDFsharp's DrawString forms (PdfSharpCore's own
    /// DrawString without an alignment fails), and the layout of a text in a rectangle without drawing it.
    /// </summary>
    public class XTextFormatterEx : XTextFormatter
    {
        private readonly XGraphics _gfx;

        public XTextFormatterEx(XGraphics gfx) : base(gfx)
        {
            _gfx = gfx;
        }

        /// <summary>
        /// Draws the text in the rectangle with the formatter's <see cref="XTextFormatter.Alignment"/>, from the top.
        /// </summary>
        public void DrawString(string text, XFont font, XBrush brush, XRect layoutRectangle)
        {
            DrawString(text, font, brush, layoutRectangle, new TextFormatAlignment { Horizontal = Alignment, Vertical = VerticalAlignment });
        }

        /// <summary>
        /// Draws the text in the rectangle; as in PDFsharp, the format can only be <see cref="XStringFormats.TopLeft"/>.
        /// </summary>
        public void DrawString(string text, XFont font, XBrush brush, XRect layoutRectangle, XStringFormat format)
        {
            // The format is not passed on; the text is drawn with the formatter's own alignment.
            DrawString(text, font, brush, layoutRectangle);
        }

        /// <summary>
        /// Lays out as many lines of the text as fit in the rectangle.
        /// </summary>
        /// <param name="lastCharIndex">The number of characters that fit (the text's length when all of it fits).</param>
        /// <param name="neededHeight">The height of the lines that fit.</param>
        public void PrepareDrawString(string text, XFont font, XRect layoutRectangle, out int lastCharIndex, out double neededHeight)
        {
            // Every line is taken to be as tall as a measured "X", so all lines share one height.
            double lineHeight = _gfx.MeasureString("X", font).Height;
            int lineCount = 0;
            int lineStart = 0;
            lastCharIndex = 0;
            // The 1e-9 slack lets a rectangle exactly N lines tall hold N lines despite rounding:
            // height 30 with line height 10 gives 3 lines. Empty text gives 0 characters and
            // height 0.
            while (lineStart < text.Length && (lineCount + 1) * lineHeight <= layoutRectangle.Height * (1 + 1e-9))
            {
                int lineEnd = lineStart;
                int next = lineStart;
                while (next < text.Length && text[next] != '\n')
                {
                    int wordEnd = next;
                    while (wordEnd < text.Length && text[wordEnd] != ' ' && text[wordEnd] != '\n')
                    {
                        wordEnd++;
                    }
                    // A line always takes its first word even when it is wider than the rectangle,
                    // so each pass moves forward. The measured span includes the spaces between
                    // words.
                    if (lineEnd > lineStart && _gfx.MeasureString(text.Substring(lineStart, wordEnd - lineStart), font).Width > layoutRectangle.Width)
                    {
                        // The word that did not fit starts the next line.
                        break;
                    }
                    lineEnd = wordEnd;
                    // One space after a word is consumed and belongs to neither line.
                    next = wordEnd < text.Length && text[wordEnd] == ' ' ? wordEnd + 1 : wordEnd;
                }
                lineCount++;
                // A '\n' ends the line and is skipped.
                lineStart = next < text.Length && text[next] == '\n' ? next + 1 : next;
                // Counts the skipped space or newline as fitting.
                lastCharIndex = lineStart;
            }
            neededHeight = lineCount * lineHeight;
        }
    }
}
