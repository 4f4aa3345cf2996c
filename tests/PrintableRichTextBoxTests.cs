/*
 * Prints the whole text of a RichTextBox onto a bitmap-backed Graphics and checks that the
 * returned end position lies within the text.
 */
using System.Drawing;
using System.Drawing.Printing;
using TORLATIX.Office.UI;
using Xunit;

namespace TORLATIX.Office.Tests
{
    public class PrintableRichTextBoxTests
    {
        [Fact]
        public void PrintsARangeAndReleasesTheDeviceContext()
        {
            using (PrintableRichTextBox box = new PrintableRichTextBox())
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                box.Text = "First line\nSecond line\nThird line";
                PrintPageEventArgs e = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 650, 900),
                    new Rectangle(0, 0, 850, 1100), new PageSettings());

                int end = box.Print(0, box.TextLength, e);

                Assert.InRange(end, 0, box.TextLength);
                // GDI+ refuses to draw while a device context taken from the Graphics is still
                // held, so this line fails unless Print released it.
                graphics.DrawLine(Pens.Black, 0, 0, 10, 10);
            }
        }
    }
}
