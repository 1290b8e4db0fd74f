/*
 * Paints a small glyph inside bounds: a thick horizontal bar above a downward-pointing triangle.
 * When selected, it first fills bounds with the renderer's selected-button highlight and outlines
 * it. Callers set bounds and selection before calling Paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal sealed class ToolStripArrowPainter
{
    private readonly ToolStripProfessionalRenderer renderer;

    private bool selected;

    private Rectangle bounds;

    internal ToolStripArrowPainter(ToolStripProfessionalRenderer a)
    {
        renderer = a;
    }

    public bool IsSelected()
    {
        return selected;
    }

    public void SetSelected(bool a)
    {
        selected = a;
    }

    public Rectangle GetBounds()
    {
        return bounds;
    }

    public void SetBounds(Rectangle a)
    {
        bounds = a;
    }

    public void Paint(Graphics a)
    {
        if (IsSelected())
        {
            Color highlight = renderer.ColorTable.ButtonSelectedHighlight;
            a.FillRectangle(new SolidBrush(highlight), GetBounds());
            Rectangle border = GetBounds();
            // DrawRectangle covers Width + 1 by Height + 1 pixels, so shrinking by one keeps the
            // outline inside bounds.
            border.Width = border.Width - 1;
            border.Height = border.Height - 1;
            a.DrawRectangle(SystemPens.Highlight, border);
        }
        // Smoothing is forced to Default for the bar and triangle, and the caller's mode is
        // restored at the end.
        SmoothingMode smoothingMode = a.SmoothingMode;
        a.SmoothingMode = SmoothingMode.Default;
        using (Pen pen = new Pen(Color.Black))
        {
            pen.Width = 2f;
            Rectangle rectangle = GetBounds();
            // Vertical positions use Height / 2 without adding Top, while the triangle tip uses
            // Bottom. With bounds (0, 0, 30, 20), the bar runs from x 8 to 20 at y 9, and the
            // triangle spans y 12 to 16.
            Point start = new Point(rectangle.Left + rectangle.Width / 3 - 2, rectangle.Height / 2 - 1);
            Point end = new Point(rectangle.Right - rectangle.Width / 3, rectangle.Height / 2 - 1);
            a.DrawLine(pen, start, end);
        }
        Rectangle area = GetBounds();
        Point[] points = new Point[3];
        points[0] = new Point(area.Left + area.Width / 3 - 2, area.Height / 2 + 2);
        points[1] = new Point(area.Right - area.Width / 3, area.Height / 2 + 2);
        points[2] = new Point(area.Left + area.Width / 2 - 1, area.Bottom - 4);
        a.FillPolygon(Brushes.Black, points);
        a.SmoothingMode = smoothingMode;
    }
}
