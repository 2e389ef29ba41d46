/*
 * Runs the plug-in inside a FormActMain window and drives its overlay settings page through the
 * page's named controls. Start shows the host with a per-test app-data folder, starts PluginMain,
 * finds the page in the plug-in tab, and hooks the page's private settings manager by reflection
 * so every pushed overlay configuration lands in _pushed. Tests edit grids and boxes, press
 * buttons, and check both the controls and the pushed configs; Close ends a run, and calling Start
 * again on the same folder shows what was saved. Dispose closes any host still open and deletes
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using Xunit;

namespace FFXIV_ACT_Plugin.Tests
{
    /// <summary>
    /// The start and the overlay settings screen, run in the host stand-in's window as the host runs
    /// the plug-in. WinForms tests share one collection so they run one at a time.
    /// </summary>
    [Collection("WinForms")]
    public class SettingsScreenTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder and no saved
        /// settings from another test.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "act-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every configuration the settings manager raises, in order; tests read the last or only
        /// entry.
        /// </summary>
        private readonly List<OverlayConfig> _pushed = new List<OverlayConfig>();
        private FormActMain _host;

        private OverlaySettingsPropertyPage Start()
        {
            // The app-data folder is set before the plug-in starts, so its settings are read from
            // and saved to this folder.
            _host = new FormActMain { AppDataFolder = new DirectoryInfo(_appData) };
            _host.Show();
            _host.StartPlugin(new PluginMain());
            // Single throws unless the plug-in added exactly one settings page to the tab.
            var page = _host.PluginTab.Controls.OfType<OverlaySettingsPropertyPage>().Single();
            // The manager is reachable only through the page's private _settingsManager field, so
            // the field name must match.
            var settingsManager = (ISettingsManager)typeof(OverlaySettingsPropertyPage)
                .GetField("_settingsManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            settingsManager.OverlaySettingsChanged += (s, e) => _pushed.Add(e);
            return page;
        }

        private void Close()
        {
            _host.Close();
            _host.Dispose();
        }

        public void Dispose()
        {
            // A test may already have closed the host, so only a host still open is closed here.
            if (!_host.IsDisposed)
            {
                Close();
            }
            if (Directory.Exists(_appData))
            {
                Directory.Delete(_appData, true);
            }
        }

        /// <summary>
        /// Searches all nested controls; Single throws if the name is missing or used twice.
        /// </summary>
        private static T Find<T>(Control page, string name) where T : Control => (T)page.Controls.Find(name, true).Single();

        private static void SetBands(OverlaySettingsPropertyPage page, string grid, params (int start, int end, string color)[] bands)
        {
            DataGridView dgv = Find<DataGridView>(page, grid);
            // Clearing first makes the rows exactly the given bands instead of appending to the
            // defaults.
            dgv.Rows.Clear();
            foreach (var band in bands)
            {
                dgv.Rows.Add(band.start, band.end, band.color);
            }
        }

        /// <summary>
        /// Clicks the button and returns the text of the message box it opens, or null when none
        /// opens; the box is closed from a timer on the same message loop.
        /// </summary>
        private static string ClickAndReadMessage(Button button)
        {
            string message = null;
            // A WinForms timer ticks on the UI thread, and the modal box's message loop keeps it
            // ticking, so it can find and close the box every 200 ms.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box != null)
                {
                    // Takes the text from a private msgbox_text field when the box type has one,
                    // or else the window title.
                    message = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box) as string ?? box.Text;
                    // Setting DialogResult closes the modal box, which lets PerformClick return.
                    box.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            button.PerformClick();
            // When no box opened, message is still null.
            timer.Stop();
            return message;
        }

        [Fact]
        public void StartShowsTheSettingsScreenInTheTabAndSetsTheStatus()
        {
            OverlaySettingsPropertyPage page = Start();

            // The page fills the plug-in tab.
            Assert.Equal(DockStyle.Fill, page.Dock);
            Assert.Equal(new[] { "Target", "Focus Target", "Hover Target", "Target of Target" },
                Find<TabControl>(page, "tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.False(string.IsNullOrEmpty(_host.PluginStatus.Text));
        }

        [Fact]
        public void EditColorHeaderClickOpensNoDialog()
        {
            OverlaySettingsPropertyPage page = Start();
            DataGridView dgv = Find<DataGridView>(page, "dgvTarget");

            // The grid's handler as the host's grid raises it for the column header (row -1).
            typeof(OverlaySettingsPropertyPage).GetMethod("dgvColors_CellContentClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(page, new object[] { dgv, new DataGridViewCellEventArgs(3, -1) });

            // After the header click the first row keeps its default color, Red, showing no dialog
            // changed it.
            Assert.Equal("Red", dgv.Rows[0].Cells[2].Value);
        }

        [Fact]
        public void FirstRunFillsTheDefaults()
        {
            OverlaySettingsPropertyPage page = Start();

            Assert.True(page.chkEnableOverlay.Checked);
            // The default X is half the primary screen's width.
            Assert.Equal((Screen.PrimaryScreen.Bounds.Width / 2).ToString(), Find<TextBox>(page, "txtTargetLocationX").Text);
            Assert.Equal(new[] { "100", "200" }, new[] { "txtTargetLocationY", "txtFocusTargetLocationY" }.Select(n => Find<TextBox>(page, n).Text));
            Assert.Equal(100, Find<NumericUpDown>(page, "nudTargetOpacity").Value);
            Assert.Equal(3, Find<DataGridView>(page, "dgvTarget").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            // The colors box holds start:end:color entries, each followed by a pipe.
            Assert.Equal("0:25:Red|25:75:Orange|75:100:Green|", Find<TextBox>(page, "txtTargetColors").Text);
        }

        [Fact]
        public void ApplyRefusesOverlappingOrReversedBandsAndPushesValidOnes()
        {
            OverlaySettingsPropertyPage page = Start();
            Button apply = Find<Button>(page, "cmdTargetApply");

            SetBands(page, "dgvTarget", (50, 100, "Red"), (0, 60, "Green"), (120, 110, "Blue"));
            // Each faulty row gets one line; newlines are normalised so the check does not depend
            // on the platform line ending.
            Assert.Equal("Row [0] intersects the EndHP of another row.\nRow [1] intersects the StartHP of another row.\nRow [2] must have start < end.\n",
                ClickAndReadMessage(apply).Replace(Environment.NewLine, "\n"));
            // A refused Apply pushes nothing.
            Assert.Empty(_pushed);

            SetBands(page, "dgvTarget", (0, 50, "Red"), (50, 100, "Blue"));
            // A valid set opens no box and pushes one config whose target colors follow the rows
            // in order; bands sharing the endpoint 50 are not taken as overlapping.
            Assert.Null(ClickAndReadMessage(apply));
            List<OverlayColorConfig> colors = _pushed.Single().configs[OverlayType.Target].Colors;
            Assert.Equal(new[] { (0, 50, Color.Red), (50, 100, Color.Blue) }, colors.Select(c => (c.StartHP, c.EndHP, c.Color)));
        }

        [Fact]
        public void ResetColorsPutsBackTheDefaultBands()
        {
            OverlaySettingsPropertyPage page = Start();
            // The focus-target tab is selected before its grid is edited.
            Find<TabControl>(page, "tabControl1").SelectedIndex = 1;
            SetBands(page, "dgvFocusTarget", (0, 100, "Blue"));
            ClickAndReadMessage(Find<Button>(page, "cmdFocusTargetApply"));

            // Reset pushes again, so the last push carries the restored bands.
            Find<Button>(page, "cmdFocusTargetResetColors").PerformClick();

            Assert.Equal(new[] { (0, 25), (25, 75), (75, 100) }, _pushed.Last().configs[OverlayType.FocusTarget].Colors.Select(c => (c.StartHP, c.EndHP)));
            Assert.Equal(3, Find<DataGridView>(page, "dgvFocusTarget").Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
        }

        [Fact]
        public void SettingsSurviveAStopAndAStart()
        {
            OverlaySettingsPropertyPage page = Start();
            SetBands(page, "dgvTarget", (0, 10, "Red"), (10, 100, "Blue"));
            ClickAndReadMessage(Find<Button>(page, "cmdTargetApply"));
            Find<TextBox>(page, "txtTargetLocationY").Text = "321";
            Find<CheckBox>(page, "chkTargetHideName").Checked = true;
            Find<NumericUpDown>(page, "nudTargetOpacity").Value = 55;
            // Ends the first run; the next Start creates a new host on the same app-data folder,
            // which must load what was saved.
            Close();

            page = Start();

            Assert.Equal("321", Find<TextBox>(page, "txtTargetLocationY").Text);
            Assert.True(Find<CheckBox>(page, "chkTargetHideName").Checked);
            Assert.Equal(55, Find<NumericUpDown>(page, "nudTargetOpacity").Value);
            Assert.Equal("0:10:Red|10:100:Blue|", Find<TextBox>(page, "txtTargetColors").Text);
            // Grid cells hold the start and end as numbers and the color as a name, in row order.
            Assert.Equal(new object[] { 0, 10, "Red", 10, 100, "Blue" }, Find<DataGridView>(page, "dgvTarget").Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow).SelectMany(r => new[] { r.Cells[0].Value, r.Cells[1].Value, r.Cells[2].Value }));
        }
    }
}
