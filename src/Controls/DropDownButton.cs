/*
 * A button that can act as a split button. When a DropDownMenu is assigned, it draws a small
 * downward triangle near its right edge. A left press then either runs the menu's first item or
 * opens the whole menu, depending on where the press lands. Drawing and press handling share
 * DropDownIconWidth, so the clickable arrow zone follows the drawn triangle.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi.Controls
{
    internal class DropDownButton : Button
    {
        /// <summary>
        /// Width in pixels reserved at the right edge for the arrow. OnMouseDown and OnPaint both
        /// use it.
        /// </summary>
        private static readonly int DropDownIconWidth = 14;

        [DefaultValue(null)]
        public ContextMenuStrip DropDownMenu { get; set; }

        [DefaultValue(false)]
        public bool ShowMenuUnderCursor { get; set; }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);

            if (this.DropDownMenu == null || mevent.Button != MouseButtons.Left)
                return;

            // The arrow zone starts at the width minus 14 minus a 5-pixel margin, so on a
            // 100-pixel button the zone starts at x = 81. A press left of the zone clicks the
            // first menu item as the default action. A press on the arrow, or any press when the
            // menu has no items, opens the menu.
            if (mevent.X < this.Width - DropDownIconWidth - 5 && this.DropDownMenu.Items.Count >= 1)
            {
                this.DropDownMenu.Items[0].PerformClick();
            }
            else
            {
                // The menu opens either at the cursor or flush under the button's bottom-left
                // corner.
                Point menuLocation = this.ShowMenuUnderCursor ? mevent.Location : new Point(0, this.Height);
                this.DropDownMenu.Show(this, menuLocation);
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            if (this.DropDownMenu == null)
                return;

            // The triangle is 7 pixels wide and 4 high, points down, starts 14 pixels from the
            // right and sits just above the vertical middle.
            int iconLeft = this.ClientRectangle.Width - DropDownIconWidth;
            int iconTop = this.ClientRectangle.Height / 2 - 1;
            // The arrow is drawn grayed while the button is disabled.
            Brush brush = (this.Enabled) ? SystemBrushes.ControlText : SystemBrushes.ControlDark;
            Point[] points = new[]{
                new Point(iconLeft, iconTop), 
                new Point(iconLeft + 7, iconTop),
                new Point(iconLeft + 3, iconTop + 4)
            };
            pevent.Graphics.FillPolygon(brush, points);
        }
    }
}
