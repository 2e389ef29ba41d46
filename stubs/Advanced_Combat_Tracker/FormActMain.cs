// Stand-in for the host tracker's main window (see IActPluginV1.cs): a tab for the plug-in and a
// status label; starts the plug-in when shown and stops it when closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Advanced_Combat_Tracker
{
    public static class ActGlobals
    {
        public static FormActMain oFormActMain;

        /// <summary>
        /// The name of the player's own character.
        /// </summary>
        public static string charName = "YOU";
    }

    public class FormActMain : Form
    {
        public FormActMain()
        {
            ActGlobals.oFormActMain = this;
            Text = "Advanced Combat Tracker (stand-in)";
            Width = 900;
            Height = 700;
            PluginTab = new TabPage("Plugin");
            PluginStatus = new Label { Dock = DockStyle.Bottom, Height = 20 };
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(PluginTab);
            Controls.Add(tabs);
            Controls.Add(PluginStatus);
        }

        /// <summary>
        /// Where the host and its plug-ins keep their settings.
        /// </summary>
        public DirectoryInfo AppDataFolder { get; set; } = new DirectoryInfo(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Advanced Combat Tracker"));

        public TabPage PluginTab { get; }

        public Label PluginStatus { get; }

        public IActPluginV1 Plugin { get; private set; }

        public void StartPlugin(IActPluginV1 plugin)
        {
            Plugin = plugin;
            PluginTab.Text = plugin.GetType().Assembly.GetName().Name + ".dll";
            plugin.InitPlugin(PluginTab, PluginStatus);
        }

        // ---- Log lines and encounters (see Encounters.cs) ----

        public event LogLineEventDelegate BeforeLogLineRead;

        public event LogFileChangedDelegate LogFileChanged;

        public event EventHandler OnClear;

        /// <summary>
        /// The log file read live; the plug-in sets it to the file its log writer writes.
        /// </summary>
        public string LogFilePath { get; set; }

        public List<EncounterData> Encounters { get; } = new List<EncounterData>();

        public bool InCombat { get; private set; }

        public string CurrentZone { get; private set; } = "";

        /// <summary>
        /// Orders actions that share a timestamp; raised by one for each action added.
        /// </summary>
        public int GlobalTimeSorter { get; private set; }

        /// <summary>
        /// Hands one line to the plug-ins and returns the line and type they set.
        /// </summary>
        public LogLineEventArgs ReadLogLine(bool isImport, string line)
        {
            var args = new LogLineEventArgs(line);
            BeforeLogLineRead?.Invoke(isImport, args);
            return args;
        }

        public void OpenLogFile(bool isImport, string fileName) => LogFileChanged?.Invoke(isImport, fileName);

        public void ClearEncounters()
        {
            EndCombat(false);
            Encounters.Clear();
            OnClear?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts an encounter when none is running; always accepts the names.
        /// </summary>
        public bool SetEncounter(DateTime time, string attacker, string victim)
        {
            if (!InCombat)
            {
                Encounters.Add(new EncounterData { ZoneName = CurrentZone, StartTime = time, EndTime = time });
                InCombat = true;
            }
            return true;
        }

        /// <summary>
        /// Adds the action to the running encounter; without one it is dropped.
        /// </summary>
        public void AddCombatAction(int swingType, bool critical, string special, long damage, DateTime time, int timeSorter, string attackType, string attacker, string damageType, string victim, Dictionary<string, object> tags)
        {
            if (!InCombat)
            {
                return;
            }
            EncounterData encounter = Encounters[Encounters.Count - 1];
            encounter.Actions.Add(new CombatAction { SwingType = swingType, Critical = critical, Special = special, Damage = damage, Time = time, TimeSorter = timeSorter, AttackType = attackType, Attacker = attacker, DamageType = damageType, Victim = victim, Tags = tags });
            if (time > encounter.EndTime)
            {
                encounter.EndTime = time;
            }
            GlobalTimeSorter++;
        }

        public void ChangeZone(string zoneName) => CurrentZone = zoneName;

        public void EndCombat(bool export) => InCombat = false;

        /// <summary>
        /// Commands typed in game as echo text; "end" ends the running encounter.
        /// </summary>
        public bool ActCommands(string command)
        {
            if (command == "end")
            {
                EndCombat(true);
                return true;
            }
            return false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            Plugin?.DeInitPlugin();
            Plugin = null;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Usage: Advanced_Combat_Tracker.exe [-import log-file] [-memory image-file | -network
        /// messages-file]... [plug-in.dll]; the default plug-in
        /// is FFXIV_ACT_Plugin.dll beside the exe. With -import the lines of the file are read, the
        /// encounters printed and the window closed; else the plug-in's own log file is read as it
        /// grows, and the encounters are printed when the window is closed (after the last -memory
        /// and -network step, see RunSteps).
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var rest = args.ToList();
            int importIndex = rest.IndexOf("-import");
            string importFile = importIndex >= 0 && importIndex + 1 < rest.Count ? rest[importIndex + 1] : null;
            if (importIndex >= 0)
            {
                rest.RemoveRange(importIndex, Math.Min(2, rest.Count - importIndex));
            }
            // Network example: each -memory image-file gives the plug-in a memory image of the game
            // client, each -network messages-file feeds recorded game messages to its capture
            // monitor, in the order given.
            var steps = new List<(string option, string file)>();
            for (int i = 0; i + 1 < rest.Count;)
            {
                if (rest[i] == "-memory" || rest[i] == "-network")
                {
                    steps.Add((rest[i], rest[i + 1]));
                    rest.RemoveRange(i, 2);
                }
                else
                {
                    i++;
                }
            }
            string pluginFile = rest.Count > 0 ? rest[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFXIV_ACT_Plugin.dll");
            Type pluginType = Assembly.LoadFrom(pluginFile).GetTypes()
                .First(t => typeof(IActPluginV1).IsAssignableFrom(t) && !t.IsAbstract);
            Application.EnableVisualStyles();
            var form = new FormActMain();
            form.Shown += (s, e) =>
            {
                form.StartPlugin((IActPluginV1)Activator.CreateInstance(pluginType));
                if (importFile != null)
                {
                    form.OpenLogFile(true, importFile);
                    foreach (string line in File.ReadLines(importFile))
                    {
                        form.ReadLogLine(true, line);
                    }
                    form.EndCombat(false);
                    form.Close();
                }
                else
                {
                    form.OpenLogFile(false, form.LogFilePath);
                    long position = File.Exists(form.LogFilePath) ? new FileInfo(form.LogFilePath).Length : 0;
                    var timer = new Timer { Interval = 500, Enabled = true };
                    timer.Tick += (ts, te) => position = form.ReadNewLines(position);
                    if (steps.Count > 0)
                    {
                        form.RunSteps(steps, timer, () => position);
                    }
                }
            };
            Application.Run(form);
            form.PrintEncounters(Console.Out);
        }

        /// <summary>
        /// Network example, one step at a time (the settings folder is made when missing):
        /// -memory writes the image to the file the plug-in reads the game client's memory from
        /// (FFXIVMemory.image in the settings folder) and waits for the lines of its scan (three
        /// seconds at most); -network appends the recorded messages to the file the capture monitor
        /// reads (FFXIVNetwork.messages) and waits until the last one is due and the live log has
        /// not grown for three seconds. The window closes after the last step.
        /// </summary>
        private void RunSteps(List<(string option, string file)> steps, Timer timer, Func<long> position)
        {
            Directory.CreateDirectory(AppDataFolder.FullName);
            int next = 0;
            long lastPosition = position();
            DateTime lastGrowth = DateTime.Now;
            Func<bool> ready = () => true;
            timer.Tick += (ts, te) =>
            {
                if (position() != lastPosition)
                {
                    lastPosition = position();
                    lastGrowth = DateTime.Now;
                }
                if (!ready())
                {
                    return;
                }
                if (next == steps.Count)
                {
                    timer.Enabled = false;
                    Close();
                    return;
                }
                var (option, file) = steps[next++];
                DateTime started = DateTime.Now;
                long startPosition = position();
                if (option == "-memory")
                {
                    // Replaced whole, so that the plug-in never reads half an image.
                    string image = Path.Combine(AppDataFolder.FullName, "FFXIVMemory.image");
                    File.Copy(file, image + ".new", true);
                    File.Delete(image);
                    File.Move(image + ".new", image);
                    ready = () => position() != startPosition || DateTime.Now - started > TimeSpan.FromSeconds(3);
                    return;
                }
                byte[] messages = File.ReadAllBytes(file);
                using (var source = new FileStream(Path.Combine(AppDataFolder.FullName, "FFXIVNetwork.messages"), FileMode.Append))
                {
                    source.Write(messages, 0, messages.Length);
                }
                // Each record is int32 length, int32 milliseconds from the start, the message.
                int last = 0;
                for (int offset = 0; offset + 8 <= messages.Length; offset += 8 + BitConverter.ToInt32(messages, offset))
                {
                    last = Math.Max(last, BitConverter.ToInt32(messages, offset + 4));
                }
                DateTime due = started.AddMilliseconds(last);
                lastGrowth = started;
                ready = () => DateTime.Now > due && DateTime.Now - lastGrowth > TimeSpan.FromSeconds(3);
            };
        }

        /// <summary>
        /// Reads the whole lines added to the live log file since the given position.
        /// </summary>
        private long ReadNewLines(long position)
        {
            if (!File.Exists(LogFilePath))
            {
                return position;
            }
            using (var stream = new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                stream.Position = position;
                var reader = new StreamReader(stream);
                string text = reader.ReadToEnd();
                int end = text.LastIndexOf('\n') + 1;
                foreach (string line in text.Substring(0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ReadLogLine(false, line.TrimEnd('\r'));
                }
                return position + reader.CurrentEncoding.GetByteCount(text.Substring(0, end));
            }
        }

        /// <summary>
        /// Per encounter and combatant: damage (DoT ticks included, and apart), heals, hits, crits,
        /// direct hits and deaths. Swing types are those the plug-in reports: 0 auto-attack,
        /// 2 damage, 3 DoT, 4 heal, 5 HoT.
        /// </summary>
        public void PrintEncounters(TextWriter output)
        {
            for (int i = 0; i < Encounters.Count; i++)
            {
                EncounterData encounter = Encounters[i];
                output.WriteLine($"Encounter {i + 1}: {encounter.ZoneName} {encounter.StartTime:HH:mm:ss}-{encounter.EndTime:HH:mm:ss}");
                output.WriteLine($"  {"Combatant",-24}{"Damage",10}{"DoT",8}{"Heals",8}{"Hits",6}{"Crits",6}{"DHits",6}{"Deaths",7}");
                var damage = encounter.Actions.Where(a => (a.SwingType == 0 || a.SwingType == 2 || a.SwingType == 3) && a.Damage >= 0).ToList();
                var heals = encounter.Actions.Where(a => (a.SwingType == 4 || a.SwingType == 5) && a.Damage >= 0).ToList();
                var deaths = encounter.Actions.Where(a => a.Damage == CombatAction.Death).ToList();
                foreach (string name in damage.Concat(heals).Select(a => a.Attacker).Concat(deaths.Select(a => a.Victim)).Distinct())
                {
                    var own = damage.Where(a => a.Attacker == name).ToList();
                    output.WriteLine($"  {name,-24}{own.Sum(a => a.Damage),10}{own.Where(a => a.SwingType == 3).Sum(a => a.Damage),8}"
                        + $"{heals.Where(a => a.Attacker == name).Sum(a => a.Damage),8}{own.Count,6}{own.Count(a => a.Critical),6}"
                        + $"{own.Count(a => a.Tags != null && a.Tags.ContainsKey("DirectHit")),6}{deaths.Count(a => a.Victim == name),7}");
                }
            }
        }
    }
}
