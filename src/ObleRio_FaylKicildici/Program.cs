// Fayl Kiçildici (Faylın Kiçildilməsi əmri üçün skript yaradan xidmət aləti).
//
// MS SQL data/log faylını DBCC SHRINKFILE ile addım-addım (porsiyalarla) kiçildən
// skript yaradır. Birdən bir dəfə kiçiltmək əvəzinə hər dəfə kiçik porsiyalarla
// (MB-ı kiçik ədəd) getmək lazım olanda bloklanmanı azaldır və problemsız
// dayandırılmasın temin edir.
//
// ⚠  DİQQƏT: DBCC SHRINKFILE fraqmentasiya yaradır və tövsiyə olunan əməliyyat
// DEYİL. Kiçiltmədən sonra indeksləri REBUILD etmək tövsiyə olunur.

using ObleRio;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleRio.FaylKicildici
{
    /// <summary>
    /// Entry class. The single Main method runs on an STA thread because Windows Forms and the
    /// clipboard calls behind the copy button need a single-threaded apartment.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main() => Ky.Run(() => new MainForm());
    }

    /// <summary>
    /// Takes a database name, a logical file name, a file type and three sizes in megabytes, and
    /// turns them into a T-SQL script in a read-only text box. Nothing here opens a connection, so
    /// the output is only text.
    /// </summary>
    public class MainForm : KyForm
    {
        /// <summary>
        /// Passed to the base constructor, which shows it in the about dialog, both on demand and
        /// in screenshot mode.
        /// </summary>
        private const string AboutText = "MS SQL data/log faylını DBCC SHRINKFILE " +
            "ilə addım-addım (porsiyalarla) kiçildən skript yaradır. Böyük bir " +
            "sıçrayış əvəzinə kiçik addımlar bloklanmanı azaldır və prosesi " +
            "dayandırıla bilən edir.\n\n" +
            "DİQQƏT: shrink indeks fraqmentasiyası yaradır və tövsiyə olunan " +
            "əməliyyat deyil — yalnız bir dəfəlik böyük boşluğu geri qaytarmaq " +
            "lazım olanda istifadə edin. Alət yalnız SKRİPT yaradır, bazaya " +
            "toxunmur; skripti özünüz nəzərdən keçirib icra edirsiniz.";

        private readonly TextBox _db = new TextBox { Text = "ticaret" };
        private readonly TextBox _file = new TextBox { Text = "ticaret_log" };
        /// <summary>
        /// Target size can be 1 to 1,000,000 MB. The defaults of 40960 → 4096 in 500 MB steps match
        /// Numune.
        /// </summary>
        private readonly NumericUpDown _target = new NumericUpDown { Minimum = 1, Maximum = 1000000, Value = 4096, Width = 90 };
        /// <summary>
        /// Step can be 50 to 100,000 MB, in increments of 50. The minimum of 50 keeps the
        /// step-count division in Build from ever dividing by zero.
        /// </summary>
        private readonly NumericUpDown _step = new NumericUpDown { Minimum = 50, Maximum = 100000, Value = 500, Increment = 50, Width = 90 };
        private readonly NumericUpDown _current = new NumericUpDown { Minimum = 1, Maximum = 10000000, Value = 40960, Width = 90 };
        /// <summary>
        /// Build treats index 0 as a log file and any other index as a data file.
        /// </summary>
        private readonly ComboBox _type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly TextBox _script = new TextBox();

        public MainForm()
            : base("Fayl Kiçildici", "DBCC SHRINKFILE porsiyalarla — skript yaradır, bazaya toxunmur", AboutText)
        {
            // Four columns hold label/input pairs over four rows. Row 3 holds the warning, which
            // spans all four columns.
            var grid = new TableLayoutPanel
            {
                Dock = DockStyle.Top, Height = 170, ColumnCount = 4,
                Padding = new Padding(0, 8, 0, 8), BackColor = Ky.Back
            };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200));

            Label L(string t) => new Label { Text = t, ForeColor = Ky.Dark, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

            // The two text boxes have no change handler. Edits to the names show up only after
            // "Skript yarat" is pressed or another value changes.
            foreach (var tb in new[] { _db, _file })
            { tb.Font = Ky.UiFont; tb.Dock = DockStyle.Fill; tb.Margin = new Padding(0, 5, 10, 5); }

            // Every numeric change rebuilds the script at once.
            foreach (var ud in new[] { _target, _step, _current })
            { ud.Font = Ky.UiFont; ud.Margin = new Padding(0, 5, 0, 5); ud.ValueChanged += (s, e) => Build(); }

            grid.Controls.Add(L("Baza adı:"), 0, 0); grid.Controls.Add(_db, 1, 0);
            grid.Controls.Add(L("Tip:"), 2, 0);
            _type.Items.AddRange(new object[] { "Log faylı (log)", "Data faylı (data)" });
            // The index is set before the SelectedIndexChanged handler is attached, so no Build
            // runs while the grid is only half built.
            _type.SelectedIndex = 0;
            _type.Margin = new Padding(0, 5, 0, 5);
            _type.SelectedIndexChanged += (s, e) => Build();
            grid.Controls.Add(_type, 3, 0);
            
            grid.Controls.Add(L("Məntiqi fayl adı:"), 0, 1); grid.Controls.Add(_file, 1, 1);
            grid.Controls.Add(L("Cari ölçü (MB):"), 2, 1); grid.Controls.Add(_current, 3, 1);
            grid.Controls.Add(L("Hədəf ölçü (MB):"), 0, 2); grid.Controls.Add(_target, 1, 2);
            grid.Controls.Add(L("Addım (MB):"), 2, 2); grid.Controls.Add(_step, 3, 2);

            var warn = new Label
            {
                Dock = DockStyle.Fill, ForeColor = Ky.Red, Font = Ky.UiBold,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "⚠  Shrink fraqmentasiya yaradır — sonrasında indeksləri REBUILD etmək tövsiyə olunur. Yalnız skript yaradılır; bazaya toxunulmur."
            };
            grid.Controls.Add(warn, 0, 3); grid.SetColumnSpan(warn, 4);

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40, WrapContents = false };
            bar.Controls.Add(Ky.Btn("Skript yarat", true, (s, e) => Build()));
            // Clipboard.SetText rejects an empty string, so the length check guards it.
            bar.Controls.Add(Ky.Btn("Kopyala", false, (s, e) =>
            { if (_script.TextLength > 0) { Clipboard.SetText(_script.Text); Status = "Skript panoya kopyalandı."; } }));
            bar.Controls.Add(Ky.Btn("Nümunə", false, (s, e) => Numune()));


            _script.Multiline = true; _script.ReadOnly = true;
            _script.ScrollBars = ScrollBars.Both; _script.WordWrap = false;
            _script.Dock = DockStyle.Fill; _script.Font = Ky.Mono;
            _script.BackColor = Color.White; _script.BorderStyle = BorderStyle.FixedSingle;

            var accent = new Panel { Dock = DockStyle.Top, Height = 3, BackColor = Ky.Yellow };
            var wrap = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 4, 0, 0) };
            wrap.Controls.Add(_script);
            wrap.Controls.Add(accent);

            // Docking runs from the last-added control backwards. So grid ends up on top, bar sits
            // beneath it, and wrap fills the rest. Changing the order of these calls changes the
            // stacking.
            Body.Controls.Add(wrap);
            Body.Controls.Add(bar);
            Body.Controls.Add(grid);

            // Fills the box with the default script on first show, after _script is fully set up.
            Build();
            Status = "Parametrləri doldurub \"Skript yarat\" basın. Skript yalnız yaradılır — icra sizin əlinizdədir.";
        }

        /// <summary>
        /// Writes a comment header, then either a short note or the full script. The full script
        /// has a USE, an optional log CHECKPOINT, and a WHILE loop that shrinks in step-sized
        /// chunks. It also sets Status to match.
        /// </summary>
        private void Build()
        {
            string db = _db.Text.Trim(), file = _file.Text.Trim();
            // NumericUpDown values are decimals. With no decimal places set, the casts keep whole
            // megabytes.
            long cur = (long)_current.Value, target = (long)_target.Value, step = (long)_step.Value;
            bool isLog = _type.SelectedIndex == 0;
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("-- ObleRio Fayl Kiçildici — DBCC SHRINKFILE (porsiyalarla)");
            sb.AppendLine("-- Yaradıldı: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + "  ·  oblerio.az");
            sb.AppendLine("-- Baza: [" + db + "]  ·  Fayl: " + file + " (" + (isLog ? "log" : "data") + ")");
            sb.AppendLine("-- Cari: " + cur + " MB  →  Hədəf: " + target + " MB  ·  addım: " + step + " MB");
            sb.AppendLine("-- DİQQƏT: shrink fraqmentasiya yaradır. İcra etməzdən əvvəl yoxlayın; iş saatından kənar icra edin.");
            sb.AppendLine();

            // An equal or larger target stops here. For example, current 4096 with target 4096
            // emits only the header and the note, with no USE and no loop.
            if (target >= cur)
            {
                sb.AppendLine("-- Hədəf ölçü cari ölçüdən kiçik olmalıdır. Kiçiltməyə ehtiyac yoxdur.");
                _script.Text = sb.ToString();
                Status = "Hədəf ölçü cari ölçüdən böyük/bərabərdir — kiçiltmə lazım deyil.";
                return;
            }

            // Closing brackets are doubled so the name stays one bracketed identifier.
            sb.AppendLine("USE [" + db.Replace("]", "]]") + "];");
            sb.AppendLine("GO");
            sb.AppendLine();

            // Only for log files. A CHECKPOINT is emitted, while the recovery-model change is
            // written as a commented-out line only.
            if (isLog)
            {
                sb.AppendLine("-- Log üçün: əvvəlcə log-u boşaldın (FULL recovery-dirsə log yedəyi alın!)");
                sb.AppendLine("-- ALTER DATABASE [" + db.Replace("]", "]]") + "] SET RECOVERY SIMPLE;   -- yalnız lazımdırsa və nəticələrini bilirsinizsə");
                sb.AppendLine("CHECKPOINT;");
                sb.AppendLine();
            }

            sb.AppendLine("DECLARE @target INT = " + target + ";");
            sb.AppendLine("DECLARE @step INT = " + step + ";");
            sb.AppendLine("DECLARE @size INT = " + cur + ";");
            sb.AppendLine("WHILE @size > @target");
            sb.AppendLine("BEGIN");
            // Each pass lowers @size by @step but never below @target. From 40960 with step 500,
            // pass 73 reaches 4460 and pass 74 clamps 3960 up to 4096.
            sb.AppendLine("    SET @size = CASE WHEN @size - @step < @target THEN @target ELSE @size - @step END;");
            sb.AppendLine("    RAISERROR('SHRINKFILE %d MB ...', 0, 1, @size) WITH NOWAIT;");
            // Single quotes are doubled so the logical name stays inside the N'' literal.
            sb.AppendLine("    DBCC SHRINKFILE (N'" + file.Replace("'", "''") + "', @size) WITH NO_INFOMSGS;");
            // A two-second pause between passes spaces the shrink operations out.
            sb.AppendLine("    WAITFOR DELAY '00:00:02';   -- bloklanmanı azaltmaq üçün fasilə");
            sb.AppendLine("END");
            sb.AppendLine("GO");
            sb.AppendLine();

            // Ceiling division, matching the number of loop passes. (40960 − 4096 + 499) / 500 =
            // 37363 / 500 = 74.
            long steps = (cur - target + step - 1) / step;

            // The REBUILD hint is added only for data files, and only as a comment.
            if (!isLog)
            {
                sb.AppendLine("-- Shrink-dən sonra fraqmentasiyanı aradan qaldırmaq üçün (tövsiyə olunur):");
                sb.AppendLine("-- ALTER INDEX ALL ON [şema].[cədvəl] REBUILD;   -- böyük cədvəllər üçün ayrıca icra edin");
            }
            sb.AppendLine();
            sb.AppendLine("-- Təxmini " + steps + " addım. Prosesi istənilən vaxt dayandıra bilərsiniz — hər addım müstəqildir.");

            _script.Text = sb.ToString();
            Status = string.Format("Skript hazır: {0} → {1} MB, ~{2} addım × {3} MB.", cur, target, steps, step);
        }

        /// <summary>
        /// Restores the sample values. Each changed numeric value already triggers Build through
        /// its handler. The final call also covers the case where nothing changed and picks up the
        /// text box values.
        /// </summary>
        private void Numune()
        {
            _db.Text = "ticaret";
            _file.Text = "ticaret_log";
            _type.SelectedIndex = 0;
            _current.Value = 40960;
            _target.Value = 4096;
            _step.Value = 500;
            Build();
        }

        /// <summary>
        /// In screenshot mode, the base form calls this so the captured window shows the sample
        /// script.
        /// </summary>
        protected override void PrepareShot() => Numune();
    }
}
