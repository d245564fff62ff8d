/*
 * Holds one shared look for the app's windows: fixed colours and fonts, blank placeholder images
 * and an icon, the version text, a start-up helper, a styled button factory and a link opener. All
 * values are static readonly fields, built once when the class is first used, so every form gets
 * the same instances. Run should be the program's first call, because text rendering can only be
 * set before any window exists.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ObleRio
{
    /// <summary>ObleRio alətlərinin ortaq rəngləri, şriftləri, düymələri və başlanğıcı.</summary>
    public static class Ky
    {
        public static readonly Color Back = Color.FromArgb(245, 246, 248);
        public static readonly Color Dark = Color.FromArgb(33, 37, 41);
        public static readonly Color Gray = Color.FromArgb(108, 117, 125);
        public static readonly Color Red = Color.FromArgb(200, 16, 46);
        public static readonly Color Yellow = Color.FromArgb(255, 196, 37);

        public static readonly Font UiFont = new Font("Segoe UI", 9.75f);
        public static readonly Font UiBold = new Font("Segoe UI", 9.75f, FontStyle.Bold);
        public static readonly Font TitleFont = new Font("Segoe UI", 16f, FontStyle.Bold);
        public static readonly Font SubFont = new Font("Segoe UI", 9f);
        public static readonly Font Mono = new Font(FontFamily.GenericMonospace, 10f);

        // Rəsm hələ yoxdur: boş yer tutucular.
        public static readonly Image Logo = new Bitmap(200, 200);
        public static readonly Image Mark = new Bitmap(48, 48);
        /// <summary>
        /// The icon wraps the handle made from a blank 32×32 bitmap, matching the blank images
        /// above.
        /// </summary>
        public static readonly Icon AppIcon = Icon.FromHandle(new Bitmap(32, 32).GetHicon());

        public static readonly string Version = (Assembly.GetEntryAssembly() ?? typeof(Ky).Assembly).GetName().Version.ToString(3);

        public static void Run(Func<Form> create)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form is only built after the settings above, so it is created with them; Run
            // blocks until that form closes.
            Application.Run(create());
        }

        public static Button Btn(string text, bool primary, EventHandler click)
        {
            var b = new Button
            {
                Text = text, Font = UiBold, AutoSize = true, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand,
                Padding = new Padding(10, 2, 10, 2), Margin = new Padding(0, 0, 8, 0),
                BackColor = primary ? Red : Color.White, ForeColor = primary ? Color.White : Dark
            };
            // Primary buttons are red with white text and a red border; the rest are white with
            // dark text and a gray border.
            b.FlatAppearance.BorderColor = primary ? Red : Gray;
            b.Click += click;
            return b;
        }

        public static void OpenUrl(string url)
        {
            // Opening a URL this way goes through the shell; where that throws Win32Exception,
            // xdg-open gets the same URL instead.
            try { Process.Start(url); }
            catch (Win32Exception) { Process.Start("xdg-open", url); }  // Linux-da Mono
        }
    }
}
