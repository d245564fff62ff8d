/*
 * Provides the shared main window: a white header with logo, title, subtitle and about button, a
 * red/yellow stripe, a Body panel for subclass content, and a dark footer with a status label and
 * a site link. Subclasses put their controls into Body and write messages through Status. When
 * started with --kyshot=path, the window waits after being shown, then calls PrepareShotAsync.
 * With --kyabout it also opens the about dialog. It then copies the chosen window from the screen
 * into a PNG and exits the application. ShowCentered is how a subclass chooses a child window as
 * the capture target.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObleRio
{
    public class KyForm : Form
    {
        protected readonly Panel Body;
        protected readonly FlowLayoutPanel HeaderButtons;
        private readonly Label _status;
        private readonly string _title, _subtitle, _aboutText;
        /// <summary>
        /// ShowCentered sets this. When it is non-null, screenshot mode captures that form instead
        /// of this one.
        /// </summary>
        protected Form ShotTarget;

        public KyForm(string title, string subtitle, string aboutText)
        {
            _title = title; _subtitle = subtitle; _aboutText = aboutText;
            Text = title + " – ObleRio";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;
            BackColor = Ky.Back;
            AutoScaleMode = AutoScaleMode.Dpi;  // ekran miqyasına görə (HiDPI / ikinci monitor)
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(900, 600);
            Size = new Size(1200, 780);

            var header = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Color.White };
            var logo = new PictureBox
            {
                Image = Ky.Mark, SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(48, 48), Location = new Point(14, 10),
                Cursor = Cursors.Hand
            };
            logo.Click += (s, e) => ShowAbout();
            var ttl = new Label { Text = title, Font = Ky.TitleFont, ForeColor = Ky.Dark, AutoSize = true, Location = new Point(70, 9) };
            var sub = new Label { Text = subtitle, Font = Ky.SubFont, ForeColor = Ky.Gray, AutoSize = true, Location = new Point(72, 40) };
            HeaderButtons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                                                  WrapContents = false, Padding = new Padding(0, 18, 12, 0), BackColor = Color.White };
            HeaderButtons.Controls.Add(Ky.Btn("ObleRio haqqında", false, (s, e) => ShowAbout()));
            // HeaderButtons is docked right, while the logo and labels use fixed positions.
            header.Controls.AddRange(new Control[] { HeaderButtons, logo, ttl, sub });

            var stripe = new Panel { Dock = DockStyle.Top, Height = 4 };
            stripe.Paint += (s, e) =>
            {
                int w = stripe.Width; int h = 4;
                int r = w * 62 / 100;
                using (var b = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(b, 0, 0, r, h);
                using (var b = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(b, r, 0, w - r, h);
            };
            // The painted split depends on the width, so any resize forces a repaint.
            stripe.Resize += (s, e) => stripe.Invalidate();

            var foot = new Panel { Dock = DockStyle.Bottom, Height = 28, BackColor = Ky.Dark };
            _status = new Label { Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft,
                                  Padding = new Padding(10, 0, 0, 0), Text = "Hazırdır" };
            var site = new LinkLabel { Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight,
                                  Padding = new Padding(0, 6, 10, 0), Text = "ObleRio · 1C proqramlaşdırma və təhsil mərkəzi · oblerio.az",
                                  LinkColor = Ky.Yellow, ActiveLinkColor = Color.White, LinkBehavior = LinkBehavior.HoverUnderline };
            // The link covers only the trailing site name: it starts at the text length minus the
            // name's length.
            site.LinkArea = new LinkArea(site.Text.Length - "oblerio.az".Length, "oblerio.az".Length);
            site.LinkClicked += (s, e) => Ky.OpenUrl("https://oblerio.az");
            foot.Controls.Add(_status);
            foot.Controls.Add(site);

            Body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = Ky.Back };

            // Reverse docking order: foot docks to the bottom, header to the top, stripe just
            // below header, and Body fills the rest.
            Controls.Add(Body);
            Controls.Add(stripe);
            Controls.Add(header);
            Controls.Add(foot);

            // KeyPreview lets the form see F1 even when a child control has focus.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.F1) { ShowAbout(); e.Handled = true; } };

            // Tətbiqin ekran görüntüsünü götür (--kyshot=YOL) və çıx.
            string shot = Environment.GetCommandLineArgs().FirstOrDefault(a => a.StartsWith("--kyshot="));
            if (shot != null)
            {
                bool about = Environment.GetCommandLineArgs().Contains("--kyabout");
                // The delays give the window time to render before and after preparation, and
                // after the about dialog opens.
                Shown += async (s, e) =>
                {
                    await Task.Delay(1500);
                    // Preparation errors are swallowed so a screenshot is still written.
                    try { await PrepareShotAsync(); } catch { }
                    await Task.Delay(1500);
                    var target = ShotTarget ?? this;
                    if (about)
                    {
                        var a = new KyAbout(_title, _subtitle, _aboutText) { StartPosition = FormStartPosition.CenterParent };
                        a.Show(this);
                        target = a;
                        await Task.Delay(800);
                    }
                    target.TopMost = true;
                    target.Activate();
                    target.Refresh();
                    await Task.Delay(600);
                    var bounds = target.Bounds;
                    // A return of 0 means success. The DWM frame bounds then replace Bounds, which
                    // can include an invisible resize border.
                    if (DwmGetWindowAttribute(target.Handle, 9 /* EXTENDED_FRAME_BOUNDS */, out RECT rc, Marshal.SizeOf(typeof(RECT))) == 0)
                        bounds = Rectangle.FromLTRB(rc.L, rc.T, rc.R, rc.B);
                    using (var bmp = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                        // Removes the 9-character "--kyshot=" prefix, leaving the output path.
                        bmp.Save(shot.Substring(9), System.Drawing.Imaging.ImageFormat.Png);
                    }
                    Application.Exit();
                };
            }
        }
        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hwnd, int attr, out RECT rect, int size);
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int L, T, R, B; }

        /// <summary>Ekran görüntüsü üçün səhifəni "açılış" vəziyyətinə gətir.</summary>
        protected virtual void PrepareShot() { }

        /// <summary>Asinxron hazırlıq (məs. fayl yükləmə dialoqu). Skrinşot bu metod tamamlanandan sonra alınır.</summary>
        protected virtual Task PrepareShotAsync() { PrepareShot(); return Task.CompletedTask; }

        /// <summary>Formu bu pəncərənin ortasında açır və skrinşot hədəfi kimi qeyd edir.</summary>
        protected void ShowCentered(Form f)
        {
            // With Manual start position, the Location set after Show is kept. For example, a
            // parent at Left 100 and Width 1200 with a 400-wide child gives 100 + 400 = 500.
            f.StartPosition = FormStartPosition.Manual;
            f.Show(this);
            f.Location = new Point(Left + (Width - f.Width) / 2, Top + (Height - f.Height) / 2);
            ShotTarget = f;
        }

        public string Status
        {
            get => _status.Text;
            // Refresh repaints at once, so the message appears even while the UI thread stays
            // busy.
            set { _status.Text = value; _status.Refresh(); }
        }

        public void ShowAbout()
        {
            // The dialog is modal and is disposed when it closes.
            using (var a = new KyAbout(_title, _subtitle, _aboutText))
                a.ShowDialog(this);
        }
    }
}
