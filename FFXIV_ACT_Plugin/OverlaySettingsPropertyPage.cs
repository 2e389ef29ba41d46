/*
 * Edits and publishes the settings of four overlays, Target, FocusTarget, HoverTarget and
 * TargetOfTarget. Each overlay has its own tab with checkboxes, position and size boxes, opacity,
 * a font and a grid of HP colour bands. Persistence goes through ACT's settings serializer, which
 * registers each control under its name. The colour bands travel as one hidden text string per
 * overlay: it is parsed into m_ColorConfig on load and rebuilt from the grids on save.
 * LoadSettings must finish before anything is pushed, because it fills first-run defaults, parses
 * the colours, fills the grids and only then sets m_Initialized. After that, control events, the
 * font and colour dialogs, and ACT's move and resize callbacks rebuild a full OverlayConfig from
 * the controls and hand it to the settings manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Common;
using System.Linq;
using System.Globalization;

namespace FFXIV_ACT_Plugin
{
    public partial class OverlaySettingsPropertyPage : UserControl
    {
        /// <summary>
        /// Re-entrancy flag for OverlaySettings_Changed. It is true only while that handler is
        /// pushing settings, so change events raised during the push are ignored.
        /// </summary>
        bool m_bBoundsChanging;
        /// <summary>
        /// Colour bands per overlay, each a list of StartHP/EndHP/Color entries. All four keys
        /// exist once LoadOverlayColors has run. SaveOverlayColors, PopulateOverlayColors and
        /// GetOverlayConfig index the dictionary directly, so an absent key would throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<OverlayType, List<OverlayColorConfig>> m_ColorConfig = new Dictionary<OverlayType, List<OverlayColorConfig>>();
        /// <summary>
        /// Set once LoadSettings has finished. Until then GetOverlayConfig returns null and
        /// OnOverlaySettingsChanged pushes nothing, so change events fired while defaults are being
        /// filled reach no overlay.
        /// </summary>
        bool m_Initialized;
        /// <summary>
        /// Receives every rebuilt OverlayConfig through UpdateOverlaySettings in
        /// OnOverlaySettingsChanged.
        /// </summary>
        readonly ISettingsManager _settingsManager;

        public OverlaySettingsPropertyPage(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            InitializeComponent();
        }

        /// <summary>
        /// Registers each persisted control under its own Name with ACT's serializer and returns
        /// the same serializer. The hidden txt*Colors boxes are registered like the rest, and they
        /// are how the colour bands persist: SaveOverlayColors writes them as strings and
        /// LoadOverlayColors parses them.
        /// </summary>
        public Advanced_Combat_Tracker.SettingsSerializer InitializeSettingsSerializer(Advanced_Combat_Tracker.SettingsSerializer xmlSettings)
        {
            xmlSettings.AddControlSetting(this.chkEnableOverlay.Name, this.chkEnableOverlay);
            xmlSettings.AddControlSetting(this.chkAlternateOverlayHide.Name, this.chkAlternateOverlayHide);

            xmlSettings.AddControlSetting(this.chkTargetHide.Name, this.chkTargetHide);
            xmlSettings.AddControlSetting(this.chkTargetHideHP.Name, this.chkTargetHideHP);
            xmlSettings.AddControlSetting(this.chkTargetHideName.Name, this.chkTargetHideName);
            xmlSettings.AddControlSetting(this.chkTargetClickThrough.Name, this.chkTargetClickThrough);
            xmlSettings.AddControlSetting(this.txtTargetFont.Name, this.txtTargetFont);
            xmlSettings.AddControlSetting(this.txtTargetColors.Name, this.txtTargetColors);
            xmlSettings.AddControlSetting(this.nudTargetOpacity.Name, this.nudTargetOpacity);
            xmlSettings.AddControlSetting(this.chkTargetSolidBackground.Name, this.chkTargetSolidBackground);

            xmlSettings.AddControlSetting(this.chkFocusTargetHide.Name, this.chkFocusTargetHide);
            xmlSettings.AddControlSetting(this.chkFocusTargetHideHP.Name, this.chkFocusTargetHideHP);
            xmlSettings.AddControlSetting(this.chkFocusTargetHideName.Name, this.chkFocusTargetHideName);
            xmlSettings.AddControlSetting(this.txtFocusTargetFont.Name, this.txtFocusTargetFont);
            xmlSettings.AddControlSetting(this.txtFocusTargetColors.Name, this.txtFocusTargetColors);
            xmlSettings.AddControlSetting(this.chkFocusTargetClickThrough.Name, this.chkFocusTargetClickThrough);
            xmlSettings.AddControlSetting(this.nudFocusTargetOpacity.Name, this.nudFocusTargetOpacity);
            xmlSettings.AddControlSetting(this.chkFocusTargetSolidBackground.Name, this.chkFocusTargetSolidBackground);

            xmlSettings.AddControlSetting(this.txtHoverTargetFont.Name, this.txtHoverTargetFont);
            xmlSettings.AddControlSetting(this.chkHoverTargetHide.Name, this.chkHoverTargetHide);
            xmlSettings.AddControlSetting(this.chkHoverTargetHideHP.Name, this.chkHoverTargetHideHP);
            xmlSettings.AddControlSetting(this.chkHoverTargetHideName.Name, this.chkHoverTargetHideName);
            xmlSettings.AddControlSetting(this.chkHoverTargetClickThrough.Name, this.chkHoverTargetClickThrough);
            xmlSettings.AddControlSetting(this.txtHoverTargetColors.Name, this.txtHoverTargetColors);
            xmlSettings.AddControlSetting(this.nudHoverTargetOpacity.Name, this.nudHoverTargetOpacity);
            xmlSettings.AddControlSetting(this.chkHoverTargetSolidBackground.Name, this.chkHoverTargetSolidBackground);

            xmlSettings.AddControlSetting(this.txtTargetOfTargetFont.Name, this.txtTargetOfTargetFont);
            xmlSettings.AddControlSetting(this.chkTargetOfTargetHideOverlay.Name, this.chkTargetOfTargetHideOverlay);
            xmlSettings.AddControlSetting(this.TargetOfTargetHideHP.Name, this.TargetOfTargetHideHP);
            xmlSettings.AddControlSetting(this.TargetOfTargetHideName.Name, this.TargetOfTargetHideName);
            xmlSettings.AddControlSetting(this.TargetOfTargetClickthrough.Name, this.TargetOfTargetClickthrough);
            xmlSettings.AddControlSetting(this.txtTargetOfTargetColors.Name, this.txtTargetOfTargetColors);
            xmlSettings.AddControlSetting(this.nudTargetOfTargetOpacity.Name, this.nudTargetOfTargetOpacity);
            xmlSettings.AddControlSetting(this.chkTargetOfTargetSolidBackground.Name, this.chkTargetOfTargetSolidBackground);

            // Position and size are kept as text. GetOverlayConfig parses them with TextToInt, so
            // anything non-numeric reaches the overlay as 0.
            xmlSettings.AddControlSetting(this.txtTargetLocationX.Name, this.txtTargetLocationX);
            xmlSettings.AddControlSetting(this.txtTargetLocationY.Name, this.txtTargetLocationY);
            xmlSettings.AddControlSetting(this.txtTargetLocationW.Name, this.txtTargetLocationW);
            xmlSettings.AddControlSetting(this.txtTargetLocationH.Name, this.txtTargetLocationH);

            xmlSettings.AddControlSetting(this.txtFocusTargetLocationX.Name, this.txtFocusTargetLocationX);
            xmlSettings.AddControlSetting(this.txtFocusTargetLocationY.Name, this.txtFocusTargetLocationY);
            xmlSettings.AddControlSetting(this.txtFocusTargetLocationW.Name, this.txtFocusTargetLocationW);
            xmlSettings.AddControlSetting(this.txtFocusTargetLocationH.Name, this.txtFocusTargetLocationH);

            xmlSettings.AddControlSetting(this.txtHoverTargetLocationX.Name, this.txtHoverTargetLocationX);
            xmlSettings.AddControlSetting(this.txtHoverTargetLocationY.Name, this.txtHoverTargetLocationY);
            xmlSettings.AddControlSetting(this.txtHoverTargetLocationW.Name, this.txtHoverTargetLocationW);
            xmlSettings.AddControlSetting(this.txtHoverTargetLocationH.Name, this.txtHoverTargetLocationH);

            xmlSettings.AddControlSetting(this.TargetOfTargetLocationX.Name, this.TargetOfTargetLocationX);
            xmlSettings.AddControlSetting(this.TargetOfTargetLocationY.Name, this.TargetOfTargetLocationY);
            xmlSettings.AddControlSetting(this.TargetOfTargetLocationW.Name, this.TargetOfTargetLocationW);
            xmlSettings.AddControlSetting(this.TargetOfTargetLocationH.Name, this.TargetOfTargetLocationH);

            return xmlSettings;
        }

        /// <summary>
        /// The order matters. Defaults come first so the colour boxes have content, then those
        /// boxes are parsed into m_ColorConfig, then the grids are filled from it. m_Initialized is
        /// set only after all four lists exist, because GetOverlayConfig indexes them. The last
        /// line pushes the loaded configuration once.
        /// </summary>
        public void LoadSettings()
        {
            InitializeDefaults();
            LoadOverlayColors();
            PopulateOverlayColors();
            m_Initialized = true;
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        /// <summary>
        /// Before persisting, each grid is read back into m_ColorConfig with the same validation as
        /// Apply Colors, and then the lists are written into the hidden boxes. A grid that fails
        /// validation shows its message box and keeps its previous list, so the earlier bands are
        /// what get saved. Each successful ApplyOverlayColor also pushes the settings, so one save
        /// can push up to four times.
        /// </summary>
        public void SaveSettings()
        {
            ApplyOverlayColor(OverlayType.Target);
            ApplyOverlayColor(OverlayType.FocusTarget);
            ApplyOverlayColor(OverlayType.HoverTarget);
            ApplyOverlayColor(OverlayType.TargetOfTarget);
            SaveOverlayColors();
        }

        /// <summary>
        /// An empty font box marks an overlay with no stored settings. Each of the four blocks
        /// fills its overlay's defaults only in that case and leaves restored values alone. The
        /// defaults are the page's own font and X at half the primary screen width (1920 pixels
        /// gives 960). They also set a 250 by 45 size, opacity 100 and the bands red 0-25, orange
        /// 25-75, green 75-100. The Y values 100, 200, 300 and 350 give each overlay its own
        /// starting height.
        /// </summary>
        void InitializeDefaults()
        {
            TypeConverter fontConverter = TypeDescriptor.GetConverter(typeof(Font));
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

            if (string.IsNullOrEmpty(this.txtTargetFont.Text))
            {
                // Setting Checked can raise chkEnableOverlay_CheckedChanged here. That raises
                // OverlayVisibilityChanged, but it cannot push settings, because m_Initialized is
                // still false.
                chkEnableOverlay.Checked = true;
                txtTargetFont.Text = fontConverter.ConvertToString(this.Font);
                // Writing the X and Y boxes raises TextChanged into OverlaySettings_Changed.
                // Before initialisation GetOverlayConfig returns null there and nothing is pushed.
                txtTargetLocationX.Text = (Screen.PrimaryScreen.Bounds.Width / 2).ToString();
                txtTargetLocationY.Text = "100";
                txtTargetLocationW.Text = "250";
                txtTargetLocationH.Text = "45";

                List<OverlayColorConfig> list = new List<OverlayColorConfig>()
                {
                    new OverlayColorConfig() {StartHP = 0, EndHP = 25, Color = Color.Red},
                    new OverlayColorConfig() {StartHP = 25, EndHP = 75, Color = Color.Orange},
                    new OverlayColorConfig() {StartHP = 75, EndHP = 100, Color = Color.Green},
                };
                // Add needs the key to be absent, which holds because InitializeDefaults runs only
                // from LoadSettings and this block runs only while the font box is blank.
                // LoadOverlayColors later replaces the entry with the list parsed back from the
                // text box.
                m_ColorConfig.Add(OverlayType.Target, list);

                // Each band is written as start:end:colour followed by '|', with the numbers in
                // the invariant culture. The defaults give 0:25:Red|25:75:Orange|75:100:Green|,
                // the same format SaveOverlayColors writes and LoadOverlayColors reads.
                string strColors = "";
                foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.Target])
                {
                    strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
                }
                txtTargetColors.Text = strColors;
                nudTargetOpacity.Value = 100;
            }

            if (string.IsNullOrEmpty(this.txtFocusTargetFont.Text))
            {
                txtFocusTargetFont.Text = fontConverter.ConvertToString(this.Font);
                txtFocusTargetLocationX.Text = (Screen.PrimaryScreen.Bounds.Width / 2).ToString();
                txtFocusTargetLocationY.Text = "200";
                txtFocusTargetLocationW.Text = "250";
                txtFocusTargetLocationH.Text = "45";

                List<OverlayColorConfig> list = new List<OverlayColorConfig>()
                {
                    new OverlayColorConfig() {StartHP = 0, EndHP = 25, Color = Color.Red},
                    new OverlayColorConfig() {StartHP = 25, EndHP = 75, Color = Color.Orange},
                    new OverlayColorConfig() {StartHP = 75, EndHP = 100, Color = Color.Green},
                };
                m_ColorConfig.Add(OverlayType.FocusTarget, list);

                string strColors = "";
                foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.FocusTarget])
                {
                    strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
                }
                txtFocusTargetColors.Text = strColors;
                nudFocusTargetOpacity.Value = 100;
            }

            if (string.IsNullOrEmpty(this.txtHoverTargetFont.Text))
            {
                // Hover target and target of target start with Hide Overlay ticked. The target
                // block ticks Enable Overlay instead, and the focus target block leaves its Hide
                // box as it was.
                chkHoverTargetHide.Checked = true;
                txtHoverTargetFont.Text = fontConverter.ConvertToString(this.Font);
                txtHoverTargetLocationX.Text = (Screen.PrimaryScreen.Bounds.Width / 2).ToString();
                txtHoverTargetLocationY.Text = "300";
                txtHoverTargetLocationW.Text = "250";
                txtHoverTargetLocationH.Text = "45";

                List<OverlayColorConfig> list = new List<OverlayColorConfig>()
                {
                    new OverlayColorConfig() {StartHP = 0, EndHP = 25, Color = Color.Red},
                    new OverlayColorConfig() {StartHP = 25, EndHP = 75, Color = Color.Orange},
                    new OverlayColorConfig() {StartHP = 75, EndHP = 100, Color = Color.Green},
                };
                m_ColorConfig.Add(OverlayType.HoverTarget, list);

                string strColors = "";
                foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.HoverTarget])
                {
                    strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
                }
                txtHoverTargetColors.Text = strColors;
                nudHoverTargetOpacity.Value = 100;
            }

            if (string.IsNullOrEmpty(this.txtTargetOfTargetFont.Text))
            {
                chkTargetOfTargetHideOverlay.Checked = true;
                txtTargetOfTargetFont.Text = fontConverter.ConvertToString(this.Font);
                TargetOfTargetLocationX.Text = (Screen.PrimaryScreen.Bounds.Width / 2).ToString();
                TargetOfTargetLocationY.Text = "350";
                TargetOfTargetLocationW.Text = "250";
                TargetOfTargetLocationH.Text = "45";

                List<OverlayColorConfig> list = new List<OverlayColorConfig>()
                {
                    new OverlayColorConfig() {StartHP = 0, EndHP = 25, Color = Color.Red},
                    new OverlayColorConfig() {StartHP = 25, EndHP = 75, Color = Color.Orange},
                    new OverlayColorConfig() {StartHP = 75, EndHP = 100, Color = Color.Green},
                };
                m_ColorConfig.Add(OverlayType.TargetOfTarget, list);

                string strColors = "";
                foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.TargetOfTarget])
                {
                    strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
                }
                txtTargetOfTargetColors.Text = strColors;
                nudTargetOfTargetOpacity.Value = 100;
            }
        }

        /// <summary>
        /// Rebuilds m_ColorConfig from the four hidden colour strings. Keys already exist for
        /// overlays that InitializeDefaults has just filled and are absent for overlays restored
        /// from settings, so each block either replaces or adds. An empty string yields an empty
        /// list, not the default bands.
        /// </summary>
        public void LoadOverlayColors()
        {
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

            // Splitting on '|' leaves an empty last piece after the trailing separator. For
            // example, "0:25:Red|" gives "0:25:Red" and "". The empty piece splits into one column
            // and fails the Length check, as does any entry without exactly three fields.
            string[] strColors = txtTargetColors.Text.Split('|');
            List<OverlayColorConfig> list = new List<OverlayColorConfig>();
            foreach (string row in strColors)
            {
                string[] cols = row.Split(':');
                if (cols.Length == 3)
                {
                    // The colour name goes back through ColorConverter, the inverse of the
                    // ConvertToString used when saving. Start or end text that does not parse
                    // becomes 0, because TryParse writes 0 on failure.
                    Color col = (Color)colorConverter.ConvertFromString(cols[2]);
                    int start;
                    int.TryParse(cols[0], out start);
                    int end;
                    int.TryParse(cols[1], out end);
                    list.Add(new OverlayColorConfig() { StartHP = start, EndHP = end, Color = col });
                }
            }
            if (m_ColorConfig.ContainsKey(OverlayType.Target))
            {
                m_ColorConfig[OverlayType.Target] = list;
            }
            else
            {
                m_ColorConfig.Add(OverlayType.Target, list);
            }

            // The three blocks that follow repeat the same parse for the other overlays. Each
            // starts from a new list, because the previous list is now stored in the dictionary.
            strColors = txtFocusTargetColors.Text.Split('|');
            list = new List<OverlayColorConfig>();
            foreach (string row in strColors)
            {
                string[] cols = row.Split(':');
                if (cols.Length == 3)
                {
                    Color col = (Color)colorConverter.ConvertFromString(cols[2]);
                    int start;
                    int.TryParse(cols[0], out start);
                    int end;
                    int.TryParse(cols[1], out end);
                    list.Add(new OverlayColorConfig() { StartHP = start, EndHP = end, Color = col });
                }
            }
            if (m_ColorConfig.ContainsKey(OverlayType.FocusTarget))
            {
                m_ColorConfig[OverlayType.FocusTarget] = list;
            }
            else
            {
                m_ColorConfig.Add(OverlayType.FocusTarget, list);
            }

            strColors = txtHoverTargetColors.Text.Split('|');
            list = new List<OverlayColorConfig>();
            foreach (string row in strColors)
            {
                string[] cols = row.Split(':');
                if (cols.Length == 3)
                {
                    Color col = (Color)colorConverter.ConvertFromString(cols[2]);
                    int start;
                    int.TryParse(cols[0], out start);
                    int end;
                    int.TryParse(cols[1], out end);
                    list.Add(new OverlayColorConfig() { StartHP = start, EndHP = end, Color = col });
                }
            }
            if (m_ColorConfig.ContainsKey(OverlayType.HoverTarget))
            {
                m_ColorConfig[OverlayType.HoverTarget] = list;
            }
            else
            {
                m_ColorConfig.Add(OverlayType.HoverTarget, list);
            }

            strColors = txtTargetOfTargetColors.Text.Split('|');
            list = new List<OverlayColorConfig>();
            foreach (string row in strColors)
            {
                string[] cols = row.Split(':');
                if (cols.Length == 3)
                {
                    Color col = (Color)colorConverter.ConvertFromString(cols[2]);
                    int start;
                    int.TryParse(cols[0], out start);
                    int end;
                    int.TryParse(cols[1], out end);
                    list.Add(new OverlayColorConfig() { StartHP = start, EndHP = end, Color = col });
                }
            }
            if (m_ColorConfig.ContainsKey(OverlayType.TargetOfTarget))
            {
                m_ColorConfig[OverlayType.TargetOfTarget] = list;
            }
            else
            {
                m_ColorConfig.Add(OverlayType.TargetOfTarget, list);
            }
        }

        /// <summary>
        /// Reverses LoadOverlayColors by writing each overlay's bands into its hidden box in the
        /// start:end:colour| format, so the serializer stores the current lists. All four keys must
        /// exist, which LoadSettings ensures. An empty list writes an empty string, which loads
        /// back as an empty list.
        /// </summary>
        public void SaveOverlayColors()
        {
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

            string strColors = "";
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.Target])
            {
                strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
            }
            txtTargetColors.Text = strColors;

            strColors = "";
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.FocusTarget])
            {
                strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
            }
            txtFocusTargetColors.Text = strColors;

            strColors = "";
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.HoverTarget])
            {
                strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
            }
            txtHoverTargetColors.Text = strColors;

            strColors = "";
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.TargetOfTarget])
            {
                strColors += config.StartHP.ToString(CultureInfo.InvariantCulture) + ":" + config.EndHP.ToString(CultureInfo.InvariantCulture) + ":" + colorConverter.ConvertToString(config.Color) + "|";
            }
            txtTargetOfTargetColors.Text = strColors;
        }

        /// <summary>
        /// Rebuilds all four grids from m_ColorConfig, so edits not yet applied in any grid are
        /// discarded. Each row holds start, end, the colour string and the button caption. Column
        /// 2, holding the ConvertToString text, is what ApplyOverlayColor and the Edit Color
        /// handler read back.
        /// </summary>
        public void PopulateOverlayColors()
        {
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

            dgvTarget.Rows.Clear();
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.Target])
            {
                dgvTarget.Rows.Add(config.StartHP, config.EndHP, colorConverter.ConvertToString(config.Color), "Edit Color");
            }

            dgvFocusTarget.Rows.Clear();
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.FocusTarget])
            {
                dgvFocusTarget.Rows.Add(config.StartHP, config.EndHP, colorConverter.ConvertToString(config.Color), "Edit Color");
            }

            dgvHoverTarget.Rows.Clear();
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.HoverTarget])
            {
                dgvHoverTarget.Rows.Add(config.StartHP, config.EndHP, colorConverter.ConvertToString(config.Color), "Edit Color");
            }

            dgvTargetOfTarget.Rows.Clear();
            foreach (OverlayColorConfig config in m_ColorConfig[OverlayType.TargetOfTarget])
            {
                dgvTargetOfTarget.Rows.Add(config.StartHP, config.EndHP, colorConverter.ConvertToString(config.Color), "Edit Color");
            }
        }

        /// <summary>
        /// Builds a full snapshot from the controls on every call; nothing is cached. Before
        /// LoadSettings it returns null, which callers pass on to OnOverlaySettingsChanged, where
        /// the same flag stops the push. Bad numeric text becomes 0 through TextToInt, and an
        /// unreadable font falls back to the page font through TextToFont.
        /// </summary>
        public OverlayConfig GetOverlayConfig()
        {
            if (!m_Initialized)
            {
                return null;
            }
            else
            {
                var settings = new OverlayConfig();
                settings.UseAlternateOverlayHide = chkAlternateOverlayHide.Checked;
                settings.EnableOverlays = chkEnableOverlay.Checked;

                OverlayProperties target = new OverlayProperties()
                {
                    OverlayType = OverlayType.Target,
                    Colors = m_ColorConfig[OverlayType.Target],
                    font = TextToFont(txtTargetFont.Text),
                    ClickThrough = chkTargetClickThrough.Checked,
                    HideHP = chkTargetHideHP.Checked,
                    HideName = chkTargetHideName.Checked,
                    HideOverlay = chkTargetHide.Checked,
                    Height = TextToInt(txtTargetLocationH.Text),
                    Left = TextToInt(txtTargetLocationX.Text),
                    Top = TextToInt(txtTargetLocationY.Text),
                    Width = TextToInt(txtTargetLocationW.Text),
                    Opacity = Convert.ToInt32(nudTargetOpacity.Value),
                    SolidBackground = chkTargetSolidBackground.Checked,
                };
                settings.configs.Add(OverlayType.Target, target);

                OverlayProperties focusTarget = new OverlayProperties()
                {
                    OverlayType = OverlayType.FocusTarget,
                    Colors = m_ColorConfig[OverlayType.FocusTarget],
                    font = TextToFont(txtFocusTargetFont.Text),
                    ClickThrough = chkFocusTargetClickThrough.Checked,
                    HideHP = chkFocusTargetHideHP.Checked,
                    HideName = chkFocusTargetHideName.Checked,
                    HideOverlay = chkFocusTargetHide.Checked,
                    Height = TextToInt(txtFocusTargetLocationH.Text),
                    Left = TextToInt(txtFocusTargetLocationX.Text),
                    Top = TextToInt(txtFocusTargetLocationY.Text),
                    Width = TextToInt(txtFocusTargetLocationW.Text),
                    Opacity = Convert.ToInt32(nudFocusTargetOpacity.Value),
                    SolidBackground = chkFocusTargetSolidBackground.Checked,
                };
                settings.configs.Add(OverlayType.FocusTarget, focusTarget);

                OverlayProperties hoverTarget = new OverlayProperties()
                {
                    OverlayType = OverlayType.HoverTarget,
                    Colors = m_ColorConfig[OverlayType.HoverTarget],
                    font = TextToFont(txtHoverTargetFont.Text),
                    ClickThrough = chkHoverTargetClickThrough.Checked,
                    HideHP = chkHoverTargetHideHP.Checked,
                    HideName = chkHoverTargetHideName.Checked,
                    HideOverlay = chkHoverTargetHide.Checked,
                    Height = TextToInt(txtHoverTargetLocationH.Text),
                    Left = TextToInt(txtHoverTargetLocationX.Text),
                    Top = TextToInt(txtHoverTargetLocationY.Text),
                    Width = TextToInt(txtHoverTargetLocationW.Text),
                    Opacity = Convert.ToInt32(nudHoverTargetOpacity.Value),
                    SolidBackground = chkHoverTargetSolidBackground.Checked,
                };
                settings.configs.Add(OverlayType.HoverTarget, hoverTarget);

                OverlayProperties targetOfTarget = new OverlayProperties()
                {
                    OverlayType = OverlayType.TargetOfTarget,
                    Colors = m_ColorConfig[OverlayType.TargetOfTarget],
                    font = TextToFont(txtTargetOfTargetFont.Text),
                    ClickThrough = TargetOfTargetClickthrough.Checked,
                    HideHP = TargetOfTargetHideHP.Checked,
                    HideName = TargetOfTargetHideName.Checked,
                    HideOverlay = chkTargetOfTargetHideOverlay.Checked,
                    Height = TextToInt( TargetOfTargetLocationH.Text),
                    Left = TextToInt( TargetOfTargetLocationX.Text),
                    Top = TextToInt( TargetOfTargetLocationY.Text),
                    Width = TextToInt( TargetOfTargetLocationW.Text),
                    Opacity = Convert.ToInt32(nudTargetOfTargetOpacity.Value),
                    SolidBackground = chkTargetOfTargetSolidBackground.Checked,
                };
                settings.configs.Add(OverlayType.TargetOfTarget, targetOfTarget);

                return settings;
            }
        }

        /// <summary>
        /// Raised from chkEnableOverlay_CheckedChanged with the new Enable Overlay state. Unlike
        /// the settings push, it is raised even before LoadSettings finishes.
        /// </summary>
        public event EventHandler<BoolEventArgs> OverlayVisibilityChanged;

        /// <summary>
        /// Shared Click handler for the four Change Font buttons. The sender picks the overlay and
        /// the overlay picks its font box. A sender that is none of the four buttons returns
        /// without doing anything.
        /// </summary>
        void cmdChangeFont_Click(object sender, EventArgs e)
        {
            OverlayType type;

            if (sender == this.cmdTargetChangeFont)
            {
                type = OverlayType.Target;
            }
            else if (sender == this.cmdFocusTargetChangeFont)
            {
                type = OverlayType.FocusTarget;
            }
            else if (sender == this.cmdHoverTargetChangeFont)
            {
                type = OverlayType.HoverTarget;
            }
            else if (sender == this.cmdTargetOfTargetChangeFont)
            {
                type = OverlayType.TargetOfTarget;
            }
            else
            {
                return;
            }

            TextBox fontBox;
            // The default branch only ever receives TargetOfTarget here, because the other three
            // cases and the early return above cover every other sender.
            switch(type)
            {
                case OverlayType.HoverTarget:
                    fontBox = this.txtHoverTargetFont;
                    break;
                case OverlayType.FocusTarget:
                    fontBox = this.txtFocusTargetFont;
                    break;
                case OverlayType.Target:
                    fontBox = this.txtTargetFont;
                    break;
                default:
                    fontBox = this.txtTargetOfTargetFont;
                    break;
            }

            TypeConverter fontConverter = TypeDescriptor.GetConverter(typeof(Font));

            // The dialog opens on the overlay's current font, or on the page font when the box is
            // empty. TextToFont also falls back to the page font when the stored text no longer
            // converts.
            FontDialog fontDlg = new FontDialog();
            if (string.IsNullOrEmpty(fontBox.Text))
            {
                fontDlg.Font = this.Font;
            }
            else
            {
                fontDlg.Font = TextToFont(fontBox.Text);
            }            
            // Limits the choice to fonts that exist and excludes vector, vertical and simulated
            // fonts.
            fontDlg.AllowVectorFonts = false;
            fontDlg.AllowVerticalFonts = false;
            fontDlg.FontMustExist = true;
            fontDlg.AllowSimulations = false;
            fontDlg.AllowScriptChange = true;
            
            // Exceptions from showing the dialog or from the push that follows are swallowed. The
            // box keeps its old text unless the throw came after the new text was written.
            try
            {
                if (fontDlg.ShowDialog() == DialogResult.OK)
                {
                    // The font is stored as its converter string, the form the serializer keeps
                    // and TextToFont parses back.
                    fontBox.Text = fontConverter.ConvertToString(fontDlg.Font);
                    OnOverlaySettingsChanged(GetOverlayConfig());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The hidden Enable Overlay box is driven by ACT's own checkbox through
        /// OnACTShowOverlayCheckChanged. The push is skipped until initialisation, but the
        /// visibility event is raised to any subscriber every time, including when
        /// InitializeDefaults first ticks the box.
        /// </summary>
        void chkEnableOverlay_CheckedChanged(object sender, EventArgs e)
        {
            if (m_Initialized)
            {
                OnOverlaySettingsChanged(GetOverlayConfig());
            }

            if (OverlayVisibilityChanged != null)
            {
                OverlayVisibilityChanged(this, new BoolEventArgs(chkEnableOverlay.Checked));
            }
        }

        /// <summary>
        /// The four Hide Overlay handlers do what OverlaySettings_Changed does, but without its
        /// re-entrancy flag. Before initialisation GetOverlayConfig returns null and
        /// OnOverlaySettingsChanged drops it.
        /// </summary>
        void chkTargetHide_CheckedChanged(object sender, EventArgs e)
        {
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        void chkFocusTargetHide_CheckedChanged(object sender, EventArgs e)
        {
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        void chkHoverTargetHide_CheckedChanged(object sender, EventArgs e)
        {
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        void chkTargetOfTargetHideOverlay_CheckedChanged(object sender, EventArgs e)
        {
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        /// <summary>
        /// Shared handler for most page controls. Checkboxes and opacity boxes call it on change, X
        /// and Y boxes on every text change, and W and H boxes only when they lose focus. The flag
        /// skips any change event raised while the push runs, for instance if the push leads to
        /// OverlayMoved writing into a bound box. The flag is cleared once the push returns.
        /// </summary>
        void OverlaySettings_Changed(object sender, EventArgs e)
        {
            if (m_bBoundsChanging == false)
            {
                m_bBoundsChanging = true;

                OnOverlaySettingsChanged(GetOverlayConfig());

                m_bBoundsChanging = false;
            }
        }

        /// <summary>
        /// Maps the clicked Apply Colors button to its overlay and ignores any other sender.
        /// </summary>
        void cmdApply_Click(object sender, EventArgs e)
        {
            OverlayType type;

            if (sender == this.cmdTargetApply)
            {
                type = OverlayType.Target;
            }
            else if (sender == this.cmdFocusTargetApply)
            {
                type = OverlayType.FocusTarget;
            }
            else if (sender == this.cmdHoverTargetApply)
            {
                type = OverlayType.HoverTarget;
            }
            else if (sender == this.cmdTargetOfTargetApply)
            {
                type = OverlayType.TargetOfTarget;
            }
            else
            {
                return;
            }

            ApplyOverlayColor(type);
        }

        /// <summary>
        /// Reads one overlay's grid into a new list, checks the whole list, and stores and pushes
        /// it only if every row passes. The default grid branch serves TargetOfTarget.
        /// </summary>
        public void ApplyOverlayColor(OverlayType type)
        {
            TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));
            List<OverlayColorConfig> list = new List<OverlayColorConfig>();

            DataGridView dgvColorGrid;
            switch (type)
            {
                case OverlayType.FocusTarget:
                    dgvColorGrid = dgvFocusTarget;
                    break;
                case OverlayType.HoverTarget:
                    dgvColorGrid = dgvHoverTarget;
                    break;
                case OverlayType.Target:
                    dgvColorGrid = dgvTarget;
                    break;
                default:
                    dgvColorGrid = dgvTargetOfTarget;
                    break;
            }
            // Every row is visited, including the blank new-entry row at the bottom. Its colour
            // cell is empty, so the check below drops it, and rows with a negative start or end
            // are dropped too. A cell that does not parse leaves its property at the value
            // OverlayColorConfig starts with.
            foreach (DataGridViewRow row in dgvColorGrid.Rows)
            {
                OverlayColorConfig config = new OverlayColorConfig();

                int val = -1;
                // FormattedValue is used so the column's N0 format and its "0" NullValue apply. A
                // stored 25 formats as "25" and parses back to 25.
                if (int.TryParse((string)row.Cells[0].FormattedValue, out val))
                {
                    config.StartHP = val;
                }
                if (int.TryParse((string)row.Cells[1].FormattedValue, out val))
                {
                    config.EndHP = val;
                }

                // Column 2 holds the colour string written by PopulateOverlayColors or by the Edit
                // Color dialog. The column is read-only, so the dialog is the only way users
                // change it.
                string strColor = (string)row.Cells[2].Value;

                if (config.StartHP >= 0 && config.EndHP >= 0 && !string.IsNullOrEmpty(strColor))
                {
                    config.Color = (Color)colorConverter.ConvertFromString(strColor);
                    list.Add(config);
                }
            }

            // Collects every problem before deciding, so one message box lists them all. x indexes
            // the filtered list, so it can differ from the grid's row position when rows were
            // dropped.
            string ErrorText = "";
            for (int x = 0; x < list.Count; x++)
            {
                // A row whose start is not below its end, such as 50-50 or 60-40, is reported and
                // skipped for the overlap tests.
                if (list[x].StartHP >= list[x].EndHP)
                {
                    ErrorText += "Row [" + x.ToString() + "] must have start < end." + Environment.NewLine;
                    continue;
                }
                // A row fails when another row's start or end lies strictly inside it. With 0-25
                // and 20-50, row 0-25 fails the start test because 20 lies between 0 and 25, while
                // 0-25 next to 25-75 passes. Each row is also compared with itself, which never
                // matches because the comparisons are strict. For the same reason two identical
                // ranges pass, and gaps between bands are accepted.
                if(list.Any(i => { return list[x].StartHP < i.StartHP && list[x].EndHP > i.StartHP; }))
                {
                    ErrorText += "Row [" + x.ToString() + "] intersects the StartHP of another row." + Environment.NewLine;                    
                }
                else if (list.Any(i => { return list[x].StartHP < i.EndHP && list[x].EndHP > i.EndHP; }))
                {
                    ErrorText += "Row [" + x.ToString() + "] intersects the EndHP of another row." + Environment.NewLine;
                }
                
            }
            // Only a list with no errors replaces the stored one and is pushed; an empty grid
            // passes and stores an empty list. On any error the stored bands and the overlays stay
            // as they were, while the grid keeps the user's edits.
            if (string.IsNullOrEmpty(ErrorText))
            {
                m_ColorConfig[type] = list;
                OnOverlaySettingsChanged(GetOverlayConfig());
            }
            else
            {
                MessageBox.Show(ErrorText);
            }
        }

        /// <summary>
        /// Column 3 is the "Edit Color" button column; its header (row -1) opens nothing. The
        /// chosen colour only changes the grid cell. It reaches m_ColorConfig through Apply Colors
        /// or SaveSettings.
        /// </summary>
        void dgvColors_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                OverlayType type;

                if (sender == this.dgvTarget)
                {
                    type = OverlayType.Target;
                }
                else if (sender == this.dgvFocusTarget)
                {
                    type = OverlayType.FocusTarget;
                }
                else if (sender == this.dgvHoverTarget)
                {
                    type = OverlayType.HoverTarget;
                }
                else if (sender == this.dgvTargetOfTarget)
                {
                    type = OverlayType.TargetOfTarget;
                }
                else
                {
                    return;
                }

                DataGridView dgvColorGrid;
                // This switch always lands on the same grid as sender, because the branches above
                // let only the four grids through.
                switch (type)
                {
                    case OverlayType.HoverTarget:
                        dgvColorGrid = dgvHoverTarget;
                        break;
                    case OverlayType.FocusTarget:
                        dgvColorGrid = dgvFocusTarget;
                        break;
                    case OverlayType.Target:
                        dgvColorGrid = dgvTarget;
                        break;
                    default:
                        dgvColorGrid = dgvTargetOfTarget;
                        break;
                }

                TypeConverter colorConverter = TypeDescriptor.GetConverter(typeof(Color));

                ColorDialog colorDlg = new ColorDialog();
                // The dialog is preset to the cell's current colour when the cell holds a string.
                // The new-entry row has none, so the dialog opens on its default colour.
                string strColor = dgvColorGrid.Rows[e.RowIndex].Cells[2].Value as string;
                if (strColor != null && !string.IsNullOrEmpty(strColor))
                {
                    colorDlg.Color = (Color)colorConverter.ConvertFromString(strColor);
                }

                try
                {
                    // Exceptions raised while the dialog runs are swallowed, leaving the cell as
                    // it was.
                    if (colorDlg.ShowDialog() == DialogResult.OK)
                    {
                        strColor = colorConverter.ConvertToString(colorDlg.Color);
                        dgvColorGrid.Rows[e.RowIndex].Cells[2].Value = strColor;
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Restores the three default bands for the clicked overlay only and pushes them at once,
        /// without the Apply validation. PopulateOverlayColors then redraws all four grids, so
        /// unapplied edits on the other tabs are discarded as well.
        /// </summary>
        void cmdResetColors_Click(object sender, EventArgs e)
        {
            OverlayType type;

            if (sender == this.cmdTargetResetColors)
            {
                type = OverlayType.Target;
            }
            else if (sender == this.cmdFocusTargetResetColors)
            {
                type = OverlayType.FocusTarget;
            }
            else if (sender == this.cmdHoverTargetResetColors)
            {
                type = OverlayType.HoverTarget;
            }
            else if (sender == this.cmdTargetOfTargetResetColors)
            {
                type = OverlayType.TargetOfTarget;
            }
            else
            {
                return;
            }

            List<OverlayColorConfig> list = new List<OverlayColorConfig>()
            {
                new OverlayColorConfig() {StartHP = 0, EndHP = 25, Color = Color.Red},
                new OverlayColorConfig() {StartHP = 25, EndHP = 75, Color = Color.Orange},
                new OverlayColorConfig() {StartHP = 75, EndHP = 100, Color = Color.Green},
            };
            // Indexer assignment works whether or not the key already exists.
            m_ColorConfig[type] = list;

            PopulateOverlayColors();
            OnOverlaySettingsChanged(GetOverlayConfig());
        }

        /// <summary>
        /// Copies an overlay's new position into its X and Y boxes as invariant digits. Those boxes
        /// raise TextChanged into OverlaySettings_Changed, so a move that changes the text also
        /// pushes a fresh configuration once initialised. An unknown type is ignored.
        /// </summary>
        public void OverlayMoved(OverlayType type, int x, int y)
        {
            if (type == OverlayType.Target)
            {
                txtTargetLocationX.Text = x.ToString(CultureInfo.InvariantCulture);
                txtTargetLocationY.Text = y.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.FocusTarget)
            {
                txtFocusTargetLocationX.Text = x.ToString(CultureInfo.InvariantCulture);
                txtFocusTargetLocationY.Text = y.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.HoverTarget)
            {
                txtHoverTargetLocationX.Text = x.ToString(CultureInfo.InvariantCulture);
                txtHoverTargetLocationY.Text = y.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.TargetOfTarget)
            {
                TargetOfTargetLocationX.Text = x.ToString(CultureInfo.InvariantCulture);
                TargetOfTargetLocationY.Text = y.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Works like OverlayMoved for size, but the W and H boxes are wired to Leave rather than
        /// TextChanged. Writing them pushes nothing by itself; the new size goes out with the next
        /// push.
        /// </summary>
        public void OverlayResized(OverlayType type, int width, int height)
        {
            if (type == OverlayType.Target) 
            {
                txtTargetLocationW.Text = width.ToString(CultureInfo.InvariantCulture);
                txtTargetLocationH.Text = height.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.FocusTarget)
            {
                txtFocusTargetLocationW.Text = width.ToString(CultureInfo.InvariantCulture);
                txtFocusTargetLocationH.Text = height.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.HoverTarget)
            {
                txtHoverTargetLocationW.Text = width.ToString(CultureInfo.InvariantCulture);
                txtHoverTargetLocationH.Text = height.ToString(CultureInfo.InvariantCulture);
            }
            else if (type == OverlayType.TargetOfTarget)
            {
                TargetOfTargetLocationW.Text = width.ToString(CultureInfo.InvariantCulture);
                TargetOfTargetLocationH.Text = height.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Flips each overlay's Clickthrough box separately instead of setting one common value, so
        /// mixed states stay mixed: on becomes off and off becomes on. Each flip raises
        /// CheckedChanged into OverlaySettings_Changed, giving four separate pushes once
        /// initialised.
        /// </summary>
        public void ToggleAllOverlayClickthrough()
        {
            chkTargetClickThrough.Checked = !chkTargetClickThrough.Checked;
            chkFocusTargetClickThrough.Checked = !chkFocusTargetClickThrough.Checked;
            chkHoverTargetClickThrough.Checked = !chkHoverTargetClickThrough.Checked;
            TargetOfTargetClickthrough.Checked = !TargetOfTargetClickthrough.Checked;
        }

        /// <summary>
        /// Every push to the settings manager passes through here. Before LoadSettings completes,
        /// the settings, which are then null, are dropped.
        /// </summary>
        protected virtual void OnOverlaySettingsChanged(OverlayConfig settings)
        {
            if (!m_Initialized)
            {
                return;
            }

            _settingsManager.UpdateOverlaySettings(settings);
        }

        /// <summary>
        /// Copies ACT's show-overlay checkbox into the hidden Enable Overlay box, which then runs
        /// chkEnableOverlay_CheckedChanged. The sender is expected to be a CheckBox.
        /// </summary>
        public void OnACTShowOverlayCheckChanged(object sender, EventArgs args)
        {
            chkEnableOverlay.Checked = (sender as CheckBox).Checked;
        }

        /// <summary>
        /// A right-button press on ACT's checkbox toggles clickthrough on all four overlays; other
        /// buttons do nothing.
        /// </summary>
        public void OnACTShowOverlayMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ToggleAllOverlayClickthrough();
            }
        }

        public void OnACTOverlayMoved(object sender, Overlay.OverlayEventArgs e)
        {
            OverlayMoved(e.OverlayType, e.X, e.Y);
        }

        /// <summary>
        /// The resize event reuses the X and Y fields of the event args to carry width and height.
        /// </summary>
        public void OnACTOverlayResized(object sender, Overlay.OverlayEventArgs e)
        {
            OverlayResized(e.OverlayType, e.X, e.Y);
        }

        /// <summary>
        /// Parses with the current culture and returns 0 for empty, non-numeric or out-of-range
        /// text, such as "12a" or "99999999999".
        /// </summary>
        int TextToInt(string data)
        {
            int value;

            if (int.TryParse(data, out value))
            {
                return value;
            }

            return 0;
        }

        /// <summary>
        /// Converts a stored font string back into a Font. A conversion that throws, or that yields
        /// something other than a Font, falls back to the page's own Font, so callers never get
        /// null.
        /// </summary>
        Font TextToFont(string data)
        {
            TypeConverter fontConverter = TypeDescriptor.GetConverter(typeof(Font));

            Font font = null;

            try
            {
                font = fontConverter.ConvertFromString(data) as Font;
            }
            catch
            {

            }

            return font ?? Font;
        }
    }
}
