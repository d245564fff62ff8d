/*
 * Builds the about dialog. The top row holds a logo and the application's name, version and
 * description, followed by a red/yellow separator, fixed organisation text and a right-aligned
 * button row. The dialog sizes itself to its content through AutoSize, while fixed label widths
 * decide where the text wraps. KyForm opens it modally from the header button, the logo or F1, and
 * non-modally in screenshot mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleRio
{
    public class KyAbout : Form
    {
        public KyAbout(string app, string subtitle, string aboutApp)
        {
            Text = "ObleRio haqqında";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;

            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            // GrowAndShrink lets the dialog fit exactly around the layout. The 424 and 640 pixel
            // label widths set its final size.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(20);

            // A single column stacks the children in the order they are added.
            var layout = new TableLayoutPanel { ColumnCount = 1, AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new Point(20, 20) };

            var top = new TableLayoutPanel { ColumnCount = 2, AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0) };
            var logo = new PictureBox { Image = Ky.Logo, SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(200, 200), Margin = new Padding(0, 0, 16, 0) };
            var info = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            info.Controls.Add(L(app, Ky.TitleFont, Ky.Dark, 424, new Padding(0, 4, 0, 2)));
            info.Controls.Add(L("Versiya " + Ky.Version + " · pulsuz tətbiq", Ky.SubFont, Ky.Gray, 424, new Padding(2, 0, 0, 10)));
            info.Controls.Add(L(aboutApp, Ky.UiFont, Ky.Dark, 424, new Padding(2, 0, 0, 0)));
            top.Controls.Add(logo, 0, 0);
            top.Controls.Add(info, 1, 0);
            layout.Controls.Add(top);

            var sep = new Panel { Size = new Size(640, 3), Margin = new Padding(0, 14, 0, 10) };
            sep.Paint += (s, e) =>
            {
                // Red covers 62% of the width and yellow the remainder. At 640 px that is 640 × 62
                // / 100 = 396 px of red.
                int r = sep.Width * 62 / 100;
                e.Graphics.FillRectangle(new SolidBrush(Ky.Red), 0, 0, r, 3);
                e.Graphics.FillRectangle(new SolidBrush(Ky.Yellow), r, 0, sep.Width, 3);
            };
            layout.Controls.Add(sep);

            layout.Controls.Add(L("ObleRio – 1C proqramlaşdırma və təhsil mərkəzi", Ky.UiBold, Ky.Red, 640, new Padding(0, 0, 0, 6)));
            layout.Controls.Add(L("ObleRio Bakıda fəaliyyət göstərən komandadır: 1C proqramlaşdırma, sistem inteqrasiyası, n8n əsaslı biznes avtomatlaşdırması və 1C təlimləri (fərdi və korporativ kurslar) üzrə xidmət göstərir.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            layout.Controls.Add(L("oblerio.az saytında pulsuz 1C emalları, onlayn alətlər (əmək haqqı, kredit, ƏDV kalkulyatorları, QR Studio), 1C xətaları kataloqu, kurs proqramı və məqalələr var. Bu tətbiq ObleRio tərəfindən pulsuz paylanır.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            layout.Controls.Add(L("Sayt: oblerio.az   ·   Telefon: +994 12 555 01 23", Ky.UiFont, Ky.Gray, 640, new Padding(0, 0, 0, 12)));

            // RightToLeft flow puts the first-added close button at the right edge, with the site
            // button to its left.
            var btns = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft,
                Size = new Size(640, 40), Margin = new Padding(0) };
            var close = Ky.Btn("Bağla", false, (s, e) => Close());
            var site = Ky.Btn("oblerio.az saytına keç", true, (s, e) => Ky.OpenUrl("https://oblerio.az"));
            btns.Controls.Add(close); btns.Controls.Add(site);
            layout.Controls.Add(btns);

            // Both Enter and Esc close the dialog.
            AcceptButton = close; CancelButton = close;
            Controls.Add(layout);
        }

        /// <summary>
        /// AutoSize with a MaximumSize of width w and height 0 makes the label wrap at w pixels and
        /// grow downwards as needed.
        /// </summary>
        private static Label L(string t, Font f, Color c, int w, Padding m)
        {
            return new Label { Text = t, Font = f, ForeColor = c, AutoSize = true, MaximumSize = new Size(w, 0), Margin = m };
        }
    }
}
