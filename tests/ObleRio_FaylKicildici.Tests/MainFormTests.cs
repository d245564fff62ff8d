/*
 * Drives MainForm as the program builds it, finding controls in its tree and pressing buttons with
 * PerformClick, then checking the script text, the Status line, the clipboard, the About dialog
 * and the site link. All flattens the tree depth-first; Find takes the first control of a type,
 * optionally with a given Text; Num finds a NumericUpDown by its current value; Script reads the
 * one multiline TextBox. Inputs are mostly found by their default values or texts, so a control
 * must be found again by its new value after it changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObleRio;
using ObleRio.FaylKicildici;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleRio.FaylKicildici.Tests
{
    // Hər iş üçün bir test: MainForm proqramın qurduğu kimi, düymələr PerformClick ilə.
    public class MainFormTests
    {
        private static IEnumerable<Control> All(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        private static T Find<T>(Control c, string text = null) where T : Control =>
            All(c).OfType<T>().First(x => text == null || x.Text == text);

        /// <summary>
        /// Needs each wanted value to be unique among the numeric inputs; otherwise the first match
        /// is taken.
        /// </summary>
        private static NumericUpDown Num(Control c, decimal value) => All(c).OfType<NumericUpDown>().First(n => n.Value == value);

        private static string Script(Control c) => All(c).OfType<TextBox>().Single(t => t.Multiline).Text;

        [Fact]
        public void Start_opens_with_sample_script()
        {
            using (var f = new MainForm())
            {
                Assert.Equal("Fayl Kiçildici – ObleRio", f.Text);
                Assert.Contains("USE [ticaret];", Script(f));
                Assert.Contains("CHECKPOINT;", Script(f));
                Assert.Contains("DBCC SHRINKFILE (N'ticaret_log', @size)", Script(f));
            }
        }

        [Fact]
        public void SkriptYarat_builds_data_script_escapes_names_and_rebuilds_live()
        {
            using (var f = new MainForm())
            {
                f.Show();
                // Index 1 picks the mode whose script, as asserted below, rebuilds indexes and has
                // no CHECKPOINT.
                Find<ComboBox>(f).SelectedIndex = 1;
                Num(f, 4096).Value = 100;
                Num(f, 40960).Value = 1000;
                Num(f, 500).Value = 250;
                Find<TextBox>(f, "ticaret").Text = "sat]is";
                Find<TextBox>(f, "ticaret_log").Text = "sat'is_data";
                Find<Button>(f, "Skript yarat").PerformClick();

                string s = Script(f);
                // T-SQL quoting: ] is doubled inside brackets and ' is doubled inside an N''
                // literal.
                Assert.Contains("USE [sat]]is];", s);
                Assert.Contains("DBCC SHRINKFILE (N'sat''is_data', @size)", s);
                Assert.Contains("ALTER INDEX ALL ON [şema].[cədvəl] REBUILD;", s);
                Assert.DoesNotContain("CHECKPOINT", s);
                // Step count is rounded up: (1000 − 100) / 250 = 3.6, shown as ~4.
                Assert.Equal("Skript hazır: 1000 → 100 MB, ~4 addım × 250 MB.", f.Status);

                // Setting the target equal to the current size changes the script with no button
                // click, so the script is rebuilt live.
                Num(f, 100).Value = 1000;
                Assert.Contains("Kiçiltməyə ehtiyac yoxdur.", Script(f));
                Assert.DoesNotContain("USE [", Script(f));
                Assert.Equal("Hədəf ölçü cari ölçüdən böyük/bərabərdir — kiçiltmə lazım deyil.", f.Status);
            }
        }

        [Fact]
        public void Kopyala_puts_script_on_clipboard()
        {
            using (var f = new MainForm())
            {
                f.Show();
                Find<Button>(f, "Kopyala").PerformClick();
                Assert.Equal(Script(f), Clipboard.GetText());
                Assert.Equal("Skript panoya kopyalandı.", f.Status);
            }
        }

        [Fact]
        public void Numune_restores_sample()
        {
            using (var f = new MainForm())
            {
                f.Show();
                Find<TextBox>(f, "ticaret").Text = "other";
                Find<ComboBox>(f).SelectedIndex = 1;
                Num(f, 40960).Value = 2000;
                Find<Button>(f, "Nümunə").PerformClick();

                Assert.Equal("ticaret", Find<TextBox>(f, "ticaret").Text);
                Assert.Contains("USE [ticaret];", Script(f));
                Assert.Contains("CHECKPOINT;", Script(f));
                // Default sample: (40960 − 4096) / 500 = 73.728, rounded up to ~74.
                Assert.Equal("Skript hazır: 40960 → 4096 MB, ~74 addım × 500 MB.", f.Status);
            }
        }

        [Fact]
        public void About_shows_app_version_and_text_and_closes()
        {
            using (var f = new MainForm())
            {
                f.Show();
                var texts = new List<string>();
                // Queued before the click, so it runs inside the message loop the click enters
                // while the dialog is open; it gathers every control text and closes the dialog,
                // which lets the click return.
                f.BeginInvoke((Action)(() =>
                {
                    var a = Application.OpenForms.OfType<KyAbout>().Single();
                    texts.AddRange(All(a).Select(c => c.Text));
                    Find<Button>(a, "Bağla").PerformClick();
                }));
                Find<Button>(f, "ObleRio haqqında").PerformClick();

                Assert.Contains("Fayl Kiçildici", texts);
                Assert.Contains("Versiya " + Ky.Version + " · pulsuz tətbiq", texts);
                Assert.Contains(texts, t => t.StartsWith("MS SQL data/log faylını DBCC SHRINKFILE"));
                Assert.Empty(Application.OpenForms.OfType<KyAbout>());
            }
        }

        [Fact]
        public void Site_link_opens_oblerio_az()
        {
            // A fake xdg-open shell script writes its first argument into the file "url", and
            // putting its directory first on PATH makes the link opener's fallback run it.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), got = Path.Combine(dir, "url");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + got + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                using (var f = new MainForm())
                {
                    var site = Find<LinkLabel>(f);
                    // OnLinkClicked is protected, so it is called by reflection to raise
                    // LinkClicked as a real click would.
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(site, new object[] { new LinkLabelLinkClickedEventArgs(site.Links[0]) });
                    // The fake runs as a separate process, so this polls up to 50 × 100 ms, about
                    // 5 s, for its output.
                    for (int i = 0; i < 50 && !File.Exists(got); i++) Thread.Sleep(100);
                    Assert.Equal("https://oblerio.az", File.ReadAllText(got).Trim());
                }
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); Directory.Delete(dir, true); }
        }
    }
}
