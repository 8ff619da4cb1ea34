/*
 * Draws the error-line glyph as a tag shape with a flat body and a short point on the right, built
 * as a closed path inside a square centred in the margin bounds. The sizing, colors and drawing
 * order follow the current-statement glyph. The gradient fill from BackColor is drawn only when
 * the indicator is enabled, and a semi-transparent darker border is drawn in every case. The
 * smoothing mode is saved and restored around the drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Drawing;
using System.Drawing.Drawing2D;

namespace TabbedSyntaxEditor.Editor.Indicators
{
    public class ErrorLineLineIndicator : CustomLineIndicator
    {
        public ErrorLineLineIndicator() : base(900, eIndicatorType.eErrorLine)
        {
        }
        public ErrorLineLineIndicator(bool bEnable) : this()
        {
            this.Enabled = bEnable;
        }
        public override void DrawGlyph(PaintEventArgs e, Rectangle bounds)
        {
            int size = Math.Min(bounds.Width - 3, bounds.Height - 2);
            var statementBounds = new Rectangle(bounds.Left + (bounds.Width - size) / 2, bounds.Top + (bounds.Height - size) / 2, size, size);
            // Shrinking by a pixel per side and making the height odd centres the point on a
            // single middle row; for bounds 16x14 the square (2,1,12,12) ends as (3,2,10,9).
            statementBounds.Inflate(-1, -1);
            if (statementBounds.Height % 2 == 0)
                statementBounds.Height--;

            // Store state
            SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            GraphicsPath path = new GraphicsPath();
            // For that rectangle the outline runs from the tip (12,6) to (9,7), left to (3,7), up
            // to (3,5), right to (9,5) and back to the tip, so the point spans the last third of
            // the width.
            path.AddLines(new Point[] {
                new Point(statementBounds.Right - 1, statementBounds.Top + statementBounds.Height / 2),
                new Point(statementBounds.Right - 1 - statementBounds.Width / 3, statementBounds.Bottom - statementBounds.Height / 3 - 1),
                new Point(statementBounds.Left, statementBounds.Bottom - statementBounds.Height / 3 - 1),
                new Point(statementBounds.Left, statementBounds.Top + statementBounds.Height / 3),
                new Point(statementBounds.Right - 1 - statementBounds.Width / 3, statementBounds.Top + statementBounds.Height / 3),
                new Point(statementBounds.Right - 1, statementBounds.Top + statementBounds.Height / 2)
            });
            path.CloseFigure();
            ActiproSoftware.Drawing.UIColor lightColor = ActiproSoftware.Drawing.UIColor.FromArgb(backColor);
            // The fill runs from a color 1.5 times as bright, capped at 1, to one at 70 percent
            // brightness.
            lightColor.Brightness = Math.Min(1, lightColor.Brightness * 1.5f);
            ActiproSoftware.Drawing.UIColor darkColor = ActiproSoftware.Drawing.UIColor.FromArgb(backColor);
            darkColor.Brightness *= 0.7f;

            // Draw gradient background
            if (this.Enabled)
            {
                System.Drawing.Brush brush = new ActiproSoftware.Drawing.TwoColorLinearGradient(lightColor.ToColor(), darkColor.ToColor(), 45, TwoColorLinearGradientStyle.Normal).GetBrush(statementBounds, Sides.Left);
                e.Graphics.FillPath(brush, path);
                brush.Dispose();
            }

            // Draw border
            darkColor.Brightness *= 0.7f;
            Pen pen = new Pen(Color.FromArgb(150, darkColor.ToColor()));
            e.Graphics.DrawPath(pen, path);
            pen.Dispose();

            path.Dispose();

            // Restore state
            e.Graphics.SmoothingMode = oldSmoothingMode;
        }
        private Color foreColor = Color.Black;
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }   
        }
        private Color backColor = Color.FromArgb(0, 221, 55);
        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }
    }
}
