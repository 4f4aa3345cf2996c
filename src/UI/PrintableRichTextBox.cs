using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace TORLATIX.Office.UI
{
    /// <summary>
    /// Extended rich text box control to allow cleaner printing
    /// </summary>
    public class PrintableRichTextBox : RichTextBox
    {
        // contants
        private const double anInch = 14.4; //twips per hundredth of an inch

        //struct definitions
        [StructLayout(LayoutKind.Sequential)]
        private struct CHARRANGE                 //Specifies a range of characters 
        {
            public Int32 cpMin;                  //First character of range (0 for start of doc) 
            public Int32 cpMax;                  //Last character of range (-1 for end of doc) 
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public Int32 Left;                   //Specifies the left position of the bounding rectangle
            public Int32 Top;                    //Specifies the top position of the bounding rectangle
            public Int32 Right;                  //Specifies the right position of the bounding rectangle
            public Int32 Bottom;                 //Specifies the bottom position of the bounding rectangle
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct FORMATRANGE
        {
            public IntPtr hdc;                   //HDC (printer device context) to render to
            public IntPtr hdcTarget;             //HDC (printer device context) used for size calculations
            public RECT rc;                      //Rectangle within which to render
            public RECT rcPage;                  //Rectangle representing the dimensions of physical page
            public CHARRANGE chrg;               //Range of text to render
        }

        // constants 
        private const int WM_USER = 0x0400;      //Windows constant 
        private const int EM_FORMATRANGE = WM_USER + 57; //Send EM_FORMATRANGE message 
 

        [DllImport("USER32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Prints the contents of this control
        /// </summary>
        /// <param name="charFrom">Start printing from this character position</param>
        /// <param name="charTo">End printing to this character position</param>
        /// <param name="e">Print page event</param>
        /// <returns>The character position at which the printing ended (will be the end print character position parameter if the whole selected range 
        /// was printed</returns>
        public Int32 Print(int charFrom, int charTo, PrintPageEventArgs e)
        {
            // build the rectangles for printing
            RECT rectToPrint;

            // The margin rectangle is where text is laid out; the page rectangle below gives the
            // full sheet size.
            rectToPrint.Top = (Int32)(e.MarginBounds.Top * anInch);
            rectToPrint.Bottom = (Int32)(e.MarginBounds.Bottom * anInch);
            rectToPrint.Left = (Int32)(e.MarginBounds.Left * anInch);
            rectToPrint.Right = (Int32)(e.MarginBounds.Right * anInch);

            RECT rectPage;

            rectPage.Top = (Int32)(e.PageBounds.Top * anInch);
            rectPage.Bottom = (Int32)(e.PageBounds.Bottom * anInch);
            rectPage.Left = (Int32)(e.PageBounds.Left * anInch);
            rectPage.Right = (Int32)(e.PageBounds.Right * anInch);

            // get device contect of graphics object
            IntPtr hdc = e.Graphics.GetHdc();


            FORMATRANGE fmtRange;
            fmtRange.chrg.cpMax = charTo;     //Indicate character from to character to 
            fmtRange.chrg.cpMin = charFrom;
            // Measuring and rendering on the printer DC keeps layout matching the printed output.
            fmtRange.hdc = hdc;             //Use the same DC for measuring and rendering
            fmtRange.hdcTarget = hdc;       //Point at printer hDC
            fmtRange.rc = rectToPrint;      //Indicate the area on page to print
            fmtRange.rcPage = rectPage;     //Indicate size of page

            // A non-zero wParam makes the control render the text, not only measure it.
            IntPtr wparam = new IntPtr(1);

            // allocate memory for the FORMATRANGE struct and
            // copy the contents of our struct to this memory
            // The struct is copied to unmanaged memory because the message takes a pointer; it
            // must be freed after SendMessage returns.
            IntPtr lparam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange));
            Marshal.StructureToPtr(fmtRange, lparam, false);

            // send the actual message
            IntPtr res = SendMessage(this.Handle, EM_FORMATRANGE, wparam, lparam);
            // Freed right after the synchronous call, so the control keeps no reference to it.
            Marshal.FreeCoTaskMem(lparam); //free the block of memory allocated
            // The same message with a null lParam frees the formatting data the control cached.
            SendMessage(this.Handle, EM_FORMATRANGE, IntPtr.Zero, IntPtr.Zero);

            //release the device context
            e.Graphics.ReleaseHdc(hdc);

            //returns the position at which printing was stopped
            return res.ToInt32();
        }

        /// <summary>
        /// Returns the type of this object.
        /// </summary>
        /// <returns>The type of this object</returns>
        public static Type GetType()
        {
            return typeof(PrintableRichTextBox);
        }

    }
}
