/*
 * Draws the breakpoint glyph in the indicator margin. It outlines a circle in BackColor and, when
 * the indicator is enabled, fills it with a radial gradient lit toward the top-left. The graphics
 * smoothing mode is set to anti-aliasing for the drawing and restored afterwards, and every pen,
 * brush and path made per call is disposed before returning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Drawing;
using System.Drawing.Drawing2D;

namespace TabbedSyntaxEditor.Editor.Indicators
{
    public class BreakpointLineIndicator : CustomLineIndicator
    {
        public BreakpointLineIndicator() : base(200, eIndicatorType.eBreakpoint)
        {
        }
        public BreakpointLineIndicator(bool bEnable) : this()
        {
            this.Enabled = bEnable;
        }
        public override void DrawGlyph(PaintEventArgs e, Rectangle bounds)
        {
            // The circle is the largest square that fits with a small margin, centred in bounds;
            // for bounds 16x14, size is min(13, 12) = 12 and the square starts 2 px right and 1 px
            // down.
            int size = Math.Min(bounds.Width - 3, bounds.Height - 2);
            var circleBounds = new Rectangle(bounds.Left + (bounds.Width - size) / 2, bounds.Top + (bounds.Height - size) / 2, size, size);

            // Store state
            SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // The outline is drawn whether or not the indicator is enabled, so a disabled
            // breakpoint shows as a hollow ring.
            Pen pen = new Pen(backColor);
            e.Graphics.DrawEllipse(pen, circleBounds);
            pen.Dispose();

            if (this.Enabled)
            {
                // Radial gradient
                GraphicsPath path = new GraphicsPath();
                path.AddEllipse(circleBounds);
                PathGradientBrush brush = new PathGradientBrush(path);
                brush.CenterColor = UIColor.FromMix(ControlPaint.Light(backColor), Color.White, 0.7f).ToColor();
                brush.SurroundColors = new Color[] { UIColor.FromMix(backColor, Color.White, 0.2f).ToColor() };
                // Placing the gradient centre a third of the way across and down moves the light
                // spot toward the top-left of the disc.
                brush.CenterPoint = new Point(circleBounds.X + circleBounds.Width / 3, circleBounds.Y + circleBounds.Height / 3);
                // The path gradient brush only paints inside its elliptical path, so filling the
                // whole square yields a shaded disc.
                e.Graphics.FillRectangle(brush, circleBounds);
                brush.Dispose();
                path.Dispose();
            }

            // Restore state
            e.Graphics.SmoothingMode = oldSmoothingMode;
        }
        /// <summary>
        /// Read on every DrawGlyph call, so a new BackColor shows at the next repaint.
        /// </summary>
        private Color backColor = Color.Maroon;
        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

    }
}
