/*
 * Starts the built exe under mono with --kyshot=<png> plus extra arguments, waits up to 60 s, asks
 * for exit code 0, and returns the PNG's size after deleting it. The test compares the main window
 * shot with the --kyabout shot.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace ObleRio.FaylKicildici.Tests
{
    // Skrinşot rejimi: qurulmuş exe mono ilə, libdwmapi.so əvəzləyicisi yanında.
    public class ShotTests
    {
        private static Size Shot(string args)
        {
            string png = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            // Extra arguments are appended straight after the path, so each must start with a
            // space; the working directory is the test output folder, where the relative exe name
            // resolves.
            var p = Process.Start(new ProcessStartInfo("mono", "ObleRio_FaylKicildici.exe --kyshot=" + png + args)
                { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            bool done = p.WaitForExit(60000);
            // Kills a hung process before the assert fails, so it does not outlive the test.
            if (!done) p.Kill();
            Assert.True(done, "--kyshot did not exit");
            Assert.Equal(0, p.ExitCode);
            // The image is disposed before the delete, since Image.FromFile keeps the file locked
            // while it is open.
            try { using (var img = Image.FromFile(png)) return img.Size; }
            finally { File.Delete(png); }
        }

        [Fact]
        public void Kyshot_saves_window_png_and_exits_and_kyabout_saves_about_dialog()
        {
            var main = Shot("");
            Assert.True(main.Width >= 900 && main.Height >= 600, main.ToString());
            var about = Shot(" --kyabout");
            // The About dialog must be strictly smaller than the main window in both width and
            // height.
            Assert.True(about.Width < main.Width && about.Height < main.Height, about.ToString());
        }
    }
}
