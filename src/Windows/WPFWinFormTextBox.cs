/*
 * Defines a Windows Forms text box that paints its background as a white, green-outlined pill
 * shape. It builds the shape from two half circles sized to the control's height.
 */
using System.Windows.Forms;

namespace pelriLin.Windows
{
    public class WPFWinFormTextBox : TextBox
    {
        public WPFWinFormTextBox() : base()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Anti-aliasing smooths the curved edges of the arcs.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                // Left end: GDI+ angles run clockwise from the x-axis, so starting at 90° (bottom)
                // and sweeping 180° traces the left half circle up to the top. The size is Height
                // - 1 so the outline stays inside the client area.
                path.AddArc(0, 0, this.Height - 1, this.Height - 1, 90, 180);
                // Right end: x is Width - Height, so for Width 100 and Height 20 the box starts at
                // 80. The arc sweeps from 270° (top) around the right side to the bottom.
                path.AddArc(this.Width - this.Height, 0, this.Height - 1, this.Height - 1, 270, 180);
                // Closing the figure adds the straight bottom edge between the arcs; the top edge
                // comes from joining the two arcs.
                path.CloseFigure();
                e.Graphics.FillPath(System.Drawing.Brushes.White, path);
                using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Green))
                {
                    e.Graphics.DrawPath(pen, path);
                }
            }
        }
    }
}
