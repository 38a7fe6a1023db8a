/*
 * Makes a label's text pulse. Every 50 ms a WinForms timer moves an alpha value up or down, then
 * blends GlowColor at that alpha over BackColor and assigns the result to ForeColor. Start begins
 * the pulse from the current alpha. Stop halts the timer and sets alpha to 0, which shows
 * BackColor alone.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    public sealed class GlowingLabel : Label
    {
        private readonly Timer _timer;
        private int _alpha;
        public Color GlowColor
        {
            get;
            set;
        }
        private bool _fadeIn = true;
        public GlowingLabel()
        {
            DoubleBuffered = true;
            _timer = new Timer
            {
                Interval = 50
            };
            _timer.Tick += timer_Tick;
            FlatStyle = FlatStyle.Flat;
            GlowColor = SystemColors.ControlText;
        }
        public void Start()
        {
            ForeColor = CalculateColor();
            _timer.Start();
        }
        public void Stop()
        {
            _timer.Stop();
            _alpha = 0;
            ForeColor = CalculateColor();
        }
        private void timer_Tick(object sender, System.EventArgs e)
        {
            int step = 15;
            if (_fadeIn)
            {
                // Rising in steps of 15 from 0 takes 17 ticks to reach 255 exactly, then the
                // direction flips.
                _alpha = System.Math.Min(_alpha + step, 255);
                _fadeIn = _alpha < 255;
            }
            else
            {
                // Falling stops at a floor of 80, so the text never fully fades while running;
                // from 255 it takes 12 ticks (90, then 80).
                _alpha = System.Math.Max(_alpha - step, 80);
                _fadeIn = _alpha == 80;
            }
            ForeColor = CalculateColor();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer belongs to this label and is released here.
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
        private Color CalculateColor()
        {
            return AlphaBlend(Color.FromArgb(_alpha, GlowColor), BackColor);
        }
        public Color AlphaBlend(Color foreground, Color background)
        {
            // Calculate values of alpha, red, green and blue.
            int a = foreground.A + (background.A * (255 - foreground.A)) / 255;
            // This is source-over blending with premultiplied channels; dividing by 65025 (255 ×
            // 255) rescales both background factors, so at foreground alpha 255 the result equals
            // the foreground.
            int r = foreground.R * foreground.A / 255 + background.R * background.A * (255 - foreground.A) / 65025;
            int g = foreground.G * foreground.A / 255 + background.G * background.A * (255 - foreground.A) / 65025;
            int b = foreground.B * foreground.A / 255 + background.B * background.A * (255 - foreground.A) / 65025;

            return Color.FromArgb(a, r, g, b);
        }
    }
}
