/*
 * Prints a block of text as pages with a header rule and title and a footer rule with a page
 * number. Setting PrintData splits the text into lines. OnBeginPrint resets the counters and
 * creates the fonts; OnPrintPage runs once per page, lays lines into the body, wraps long ones and
 * carries leftovers to the next page; OnEndPrint disposes the fonts. Layout is done in points
 * after compensating for the printer's physical margins, which the nested HardMargins reads
 * through GDI. m_currentLine carries the position from one page to the next.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// The standard print controller drives the three overrides in order: begin, then one page call
    /// per page while HasMorePages is true, then end.
    /// </summary>
    public class CustomPrintDocument : PrintDocument
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Brush m_defaultBrush = Brushes.Black;
        /// <summary>
        /// A pen 0.25 points wide, since the page unit is set to points; it draws the header and
        /// footer rules.
        /// </summary>
        private Pen m_defaultPen = new Pen(Brushes.Black, 0.25f);
        /// <summary>
        /// Created in OnBeginPrint and disposed in OnEndPrint, so they are only valid during a
        /// print run.
        /// </summary>
        private Font m_bodyFont;
        private Font m_headerFont;

        private string m_printData;
        /// <summary>
        /// Starts as one empty line, so printing without setting PrintData gives a single page with
        /// only the header and footer.
        /// </summary>
        private string[] m_lines = { "" };

        /// <summary>
        /// Index into m_lines of the next line to print; it carries across OnPrintPage calls and is
        /// reset to 0 in OnBeginPrint.
        /// </summary>
        private int m_currentLine;
        /// <summary>
        /// Incremented at the start of each OnPrintPage call, so the first page is numbered 1.
        /// </summary>
        private int m_currentPage;


        public CustomPrintDocument() { }

        #region Properties
        public string PrintData
        {
            get{return m_printData;}
            // Turns CRLF into LF and then splits on either CR or LF, so "a\r\nb\rc\n" becomes a,
            // b, c and a trailing empty line. Setting null throws NullReferenceException.
            // OnPrintPage trims overlong lines in place, so PrintData must be set again before
            // reprinting the same text.
            set
                {
                    m_printData = value;
                    m_lines = m_printData.Replace("\r\n", "\n").Split('\r', '\n');
                }
        }

        #endregion

        #region Protected methods
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            // Every print run starts at the first line and page 1, and the fonts created here are
            // needed by OnPrintPage, PrintHeader and PrintFooter.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnBeginPrint");

            try
            {
                base.OnBeginPrint(e);

                m_currentLine = 0;
                m_currentPage = 0;

                m_bodyFont = new Font("Courier New", 10);
                m_headerFont = new Font("Arial", 10);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnBeginPrint");
            }
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnEndPrint");

            try
            {
                base.OnEndPrint(e);

                // Dispose the fonts
                m_bodyFont.Dispose();
                m_headerFont.Dispose();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnEndPrint");
            }
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // Called once per page. Sizes come from PrintPageEventArgs in hundredths of an inch
            // and are converted to points. The page is split into a header strip one header-font
            // high, a body, and a footer strip one font high. As many text lines as fit are then
            // drawn, and HasMorePages tells the controller whether to call again.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering OnPrintPage");

            try
            {
                base.OnPrintPage(e);
                m_currentPage++;

                Graphics g = e.Graphics;

                // Calc information about physical margins
                HardMargins margins = new HardMargins();
                // The HDC must be released before g is used for drawing again; the finally
                // guarantees this even if the GDI query fails.
                IntPtr hDC = g.GetHdc();
                try
                {
                    margins.CalcMarginInfo(hDC.ToInt32());
                }
                finally
                {
                    g.ReleaseHdc(hDC);
                }

                // Set page units to points (Mono's printer graphics ignores PageScale and places
                // text in points); margins come in hundredths of an inch, 0.72 points each
                g.PageUnit = GraphicsUnit.Point;
                // Example: a margin of 100, one inch, becomes 72 points.
                const float pointsPerUnit = 0.72f;

                // Retrieve hard margins for this page, and adjust for them 
                g.TranslateTransform(-margins.Left * pointsPerUnit, -margins.Top * pointsPerUnit);

                // Each edge uses the larger of the requested margin and the hard margin, so
                // nothing lands in the unprintable border. For example, MarginBounds.Left 100 with
                // a hard margin of 25 gives 72 points.
                float leftMargin = Math.Max(e.MarginBounds.Left, margins.Left) * pointsPerUnit;
                float rightMargin = Math.Max(e.MarginBounds.Right, margins.Right) * pointsPerUnit;
                float topMargin = Math.Max(e.MarginBounds.Top, margins.Top) * pointsPerUnit;
                // This is the height available below the top margin, not a y coordinate: with a
                // bottom of 1000 and a top of 100 it is 720 - 72 = 648 points.
                float bottomMargin = Math.Max(e.MarginBounds.Bottom, margins.Bottom) * pointsPerUnit - topMargin;
                float width = rightMargin - leftMargin;

                // Set header y pos
                // Capture font height in header variables
                float header1Height = m_headerFont.GetHeight(g);
                // The footer strip reuses the header font height.
                float fontHeight = header1Height;

                // Set chrome header rects
                RectangleF header1Rect = new RectangleF(leftMargin, topMargin, width, header1Height);
                // The body takes whatever remains after the header strip and one footer-height
                // strip, and the footer starts directly under the body, so the three strips stack
                // without gaps.
                RectangleF bodyRect = new RectangleF(leftMargin, header1Rect.Bottom, width, bottomMargin - (header1Rect.Height + fontHeight));
                RectangleF footerRect = new RectangleF(leftMargin, bodyRect.Bottom, width, fontHeight);

                // Print Header with Lines using header rects
                this.PrintHeader(g, header1Rect);
                this.PrintFooter(g, footerRect);

                //  Determine maximum number of lines for bodyRect
                int linesPerPage = (int)((int)(bodyRect.Height) / m_bodyFont.GetHeight(g)) - 2;

                // Set y position for body
                int currentRectLine = 0;
                // linesPerPage above truncates the body height to whole points, divides by the
                // body font height and keeps two lines in reserve. A 600-point body with an
                // 11.3-point font gives 53.1, which truncates to 53, less 2 gives 51.
                float bodyYPos = 0.0f;

                // *** Print Body ***
                // Print lines down until we reach the linesPerPage threshold or something
                while (currentRectLine < linesPerPage)
                {
                    // Line slots are counted from 1, so the first text sits one body-font height
                    // below the top of the body.
                    bodyYPos = GetCurrentY(currentRectLine + 1, bodyRect.Top, m_bodyFont.GetHeight(g));

                    // An empty line takes one slot without drawing anything. A non-empty line is
                    // measured first, because one source line may wrap over several slots.
                    if (m_lines[m_currentLine].Length > 0)
                    {
                        // Setup string formats
                        SizeF layoutSize = new SizeF(bodyRect.Width, bodyRect.Bottom - bodyYPos);
                        StringFormat format = new StringFormat();
                        format.LineAlignment = StringAlignment.Near;
                        format.Alignment = StringAlignment.Near;

                        // Figure out lines consumed
                        int charactersOnPage = 0;
                        int linesPerBody = 0;
                        // MeasureString reports how many characters fit in the space left below
                        // bodyYPos and how many wrapped lines they use; that line count is how
                        // many slots this line consumes.
                        g.MeasureString(m_lines[m_currentLine], m_bodyFont,
                            layoutSize, format, out charactersOnPage, out linesPerBody);

                        if (charactersOnPage < m_lines[m_currentLine].Length)
                        {
                            // We have characters left over on this line
                            if (currentRectLine != 0)
                            {
                                // We wrote at least one line already, so send these remaining characters
                                // to the next page
                                format.Dispose();
                                break;
                            }
                            // Not even a whole page holds it: print the characters that fit and send
                            // the rest of the line to the next page
                            g.DrawString(m_lines[m_currentLine].Substring(0, charactersOnPage), m_bodyFont, m_defaultBrush,
                                new RectangleF(new PointF(bodyRect.Left, bodyYPos), layoutSize), format);
                            // The stored line is replaced by its unprinted remainder and
                            // m_currentLine is not advanced, so the next page starts with that
                            // remainder; this changes m_lines itself.
                            m_lines[m_currentLine] = m_lines[m_currentLine].Substring(charactersOnPage);
                            format.Dispose();
                            break;
                        }
                        
                        // We've got enough room for this line, print it
                        g.DrawString(m_lines[m_currentLine], m_bodyFont, m_defaultBrush,
                            new RectangleF(new PointF(bodyRect.Left, bodyYPos), layoutSize), format);
                        format.Dispose();
                       
                        // Increase current rectangle line
                        currentRectLine += linesPerBody;
                        // And increase current printing line
                        m_currentLine++;
                    }
                    else
                    {
                        currentRectLine++;
                        m_currentLine++;
                    }

                    // Check for end of lines
                    if (m_currentLine > m_lines.GetUpperBound(0))
                    {
                        break;
                    }
                }

                // Set HasMorePages
                e.HasMorePages = m_currentLine <= m_lines.GetUpperBound(0);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting OnPrintPage");
            }
        }
        #endregion

        #region Private methods
        private float GetCurrentY(int currentLine, float topMargin, float fontHeight)
        {
            // Example: slot 3 with a body top of 90 and a font height of 11.3 gives 90 + 33.9 =
            // 123.9.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering GetCurrentY");

            try
            {
                return topMargin + (currentLine * fontHeight);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting GetCurrentY");
            }
        }

        private void PrintFooter(Graphics g, RectangleF rect)
        {
            // Draws a rule along the top edge of the footer strip and right-aligns "Page" followed
            // directly by the number, for example "Page3", at the bottom right of a box one
            // header-font high. m_currentPage has already been incremented for the current page.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering PrintFooter");

            try
            {
                // Draw line along the top of rect
                g.DrawLine(m_defaultPen, rect.Left, rect.Top, rect.Right, rect.Top);

                // Print page number
                RectangleF textRect = new RectangleF(rect.Left, rect.Top, rect.Width, m_headerFont.GetHeight(g));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Far;
                g.DrawString("Page" + m_currentPage.ToString(),
                    m_headerFont, m_defaultBrush, textRect, format);
                format.Dispose();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting PrintFooter");
            }
        }

        private void PrintHeader(Graphics g, RectangleF rect)
        {
            // Same layout as PrintFooter: a rule on the strip's top edge and a fixed title
            // right-aligned at the bottom of a box one header-font high.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering PrintHeader");

            try
            {
                // Draw line along the top of rect
                g.DrawLine(m_defaultPen, rect.Left, rect.Top, rect.Right, rect.Top);

                // Print title
                RectangleF textRect = new RectangleF(rect.Left, rect.Top, rect.Width, m_headerFont.GetHeight(g));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Far;
                g.DrawString("VIRTUi2 Weigh Ticket",
                    m_headerFont, m_defaultBrush, textRect, format);
                format.Dispose();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting PrintHeader");
            }
        }
        #endregion

        /// <summary>
        /// HardMargins is useful to adjust prining navigation between pages when printing.
        /// Column calculations can be forgiving if you adjust for physical margins.
        /// </summary>
        private class HardMargins
        {
            /// <summary>
            /// The values are hundredths of an inch measured from the paper edge. They stay 0 if
            /// CalcMarginInfo fails, since its catch only traces the error.
            /// </summary>
            private float _leftMargin;
            private float _rightMargin;
            private float _topMargin;
            private float _bottomMargin;

            public void CalcMarginInfo(int hDc)
            {
                const Int16 HORZSIZE = 4;	// Width in millimeters
                const Int16 VERTSIZE = 6;	// Height in millimeters
                const Int16 HORZRES = 8;	// Width in pixels
                const Int16 PHYSICALOFFSETX = 112; // Left margin in pixels
                const Int16 PHYSICALOFFSETY = 113; // Top margin in pixels

                try
                {
                    float offsetLeft = NativeMethods.GetDeviceCaps(hDc, PHYSICALOFFSETX);
                    float offsetTop = NativeMethods.GetDeviceCaps(hDc, PHYSICALOFFSETY);
                    float printAreaPixelsHorz = NativeMethods.GetDeviceCaps(hDc, HORZRES);

                    // Using millimeters, determine units for printing so we're not tottally 
                    // dependent on PrintDocument.DefaultPageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution
                    // which appears to be one of the few "forgiving" values when computing physical pages for funky
                    // printers in the Window.Printing namespace.
                    float printMmHorz = NativeMethods.GetDeviceCaps(hDc, HORZSIZE) / 25.4F;
                    float printMmVert = NativeMethods.GetDeviceCaps(hDc, VERTSIZE) / 25.4F;
                    // GetDeviceCaps returns pixels for the offsets and the resolution, and
                    // millimetres for the sizes. Dividing millimetres by 25.4 gives inches, so the
                    // Mm-named variables hold inches and printPixelsPerMmWidth is pixels per inch.
                    float printPixelsPerMmWidth = printAreaPixelsHorz / printMmHorz;

                    // Example: HORZSIZE 254 mm is 10 inches, and with HORZRES 6000 that is 600
                    // pixels per inch. A PHYSICALOFFSETX of 150 pixels then gives a left margin of
                    // 25 and a right edge of 25 + 1000 = 1025.
                    _leftMargin = (offsetLeft / printPixelsPerMmWidth) * 100F;
                    _topMargin = (offsetTop / printPixelsPerMmWidth) * 100F;
                    _bottomMargin = _topMargin + (printMmVert * 100F);
                    _rightMargin = _leftMargin + (printMmHorz * 100F);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }

            public float Left { get { return _leftMargin; } }
            public float Top { get { return _topMargin; } }
            public float Right { get { return _rightMargin; } }
            public float Bottom { get { return _bottomMargin; } }

            #region Native Methods Class

            /// <summary>
            /// Wrapper for native win32 API calls.
            /// </summary>
            private class NativeMethods
            {
                /// <summary>
                /// A GDI capability query on the device context handle, using the index values
                /// named in CalcMarginInfo.
                /// </summary>
                [DllImport("gdi32.dll")]
                public static extern short GetDeviceCaps(int hDc, short funct);
            }

            #endregion
        }
    }
}
