// Stand-in for the host tracker's settings serializer (see IActPluginV1.cs): keeps registered
// controls' values in an XML file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Advanced_Combat_Tracker
{
    /// <summary>
    /// Saves and loads the value of each registered control under its name: the checked state of a
    /// check box, the value of a numeric box, the text of anything else.
    /// </summary>
    public class SettingsSerializer
    {
        private readonly Dictionary<string, Control> _controls = new Dictionary<string, Control>();

        public SettingsSerializer(object parentSettingsClass)
        {
        }

        public void AddControlSetting(string controlName, Control control) => _controls[controlName] = control;

        public void Save(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            new XElement("Config", new XElement("SettingsSerializer",
                _controls.Select(c => new XElement("Setting", new XAttribute("Name", c.Key), new XAttribute("Value", GetValue(c.Value))))))
                .Save(fileName);
        }

        /// <summary>
        /// Names in the file that were not registered are skipped; registered controls missing from
        /// the file keep their value.
        /// </summary>
        public void Load(string fileName)
        {
            foreach (XElement setting in XElement.Load(fileName).Descendants("Setting"))
            {
                if (_controls.TryGetValue((string)setting.Attribute("Name"), out Control control))
                {
                    SetValue(control, (string)setting.Attribute("Value"));
                }
            }
        }

        private static string GetValue(Control control)
        {
            switch (control)
            {
                case CheckBox checkBox: return checkBox.Checked.ToString();
                case NumericUpDown numeric: return numeric.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default: return control.Text;
            }
        }

        private static void SetValue(Control control, string value)
        {
            switch (control)
            {
                case CheckBox checkBox: checkBox.Checked = bool.Parse(value); break;
                case NumericUpDown numeric: numeric.Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                default: control.Text = value; break;
            }
        }
    }
}
