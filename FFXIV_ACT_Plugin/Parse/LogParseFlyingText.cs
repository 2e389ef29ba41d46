/*
 * Turns one split flying-text log line into a DoT or HoT tick for the DoT simulator, and traces
 * the raw line when the simulator rejects it. Settings arrive only through the
 * ParseSettingsChanged event, so _settings stays null until the first notification.
 */
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using System;
using System.Globalization;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
	public class LogParseFlyingText
	{
		ParseSettings _settings;
		readonly IDoTSimulator _dotSimulator;

		public LogParseFlyingText(
			ISettingsManager settingsManager,
			IDoTSimulator doTSimulator)
		{
			settingsManager.ParseSettingsChanged += ChangeSettings;
			_dotSimulator = doTSimulator;
		}
		private void ChangeSettings(object sender, ParseSettings config)
		{
			_settings = config;
		}

		public void Process(FFXIV_ACT_Plugin.Logfile.LogMessageType lineType, LogEntry entry, string[] data)
		{
			// Fields 2 to 5 are parsed as hex and 7 to 8 as invariant decimals, so data needs at
			// least nine fields or indexing throws.
			int actoriscat = Convert.ToInt32(data[2], 16);
			int targetiscat = Convert.ToInt32(data[3], 16);
			uint abilityID = Convert.ToUInt32(data[4], 16);
			uint targetID = Convert.ToUInt32(data[5], 16);
			string targetName = data[6];
			int HP = Convert.ToInt32(data[7], CultureInfo.InvariantCulture);
			int hppermille = Convert.ToInt32(data[8], CultureInfo.InvariantCulture);
			bool bSimulated = false;

			int hpChanged = 0;
			// Fields 13 and 14 exist only on lines of 15 or more fields; a failed TryParse yields
			// 0. For example, previous 1000 and current 1200 give 200, while any drop in HP is
			// clamped to 0.
			if (data.Length >= 15)
			{
				_ = int.TryParse(data[13], out int HP_CurPrev);
				_ = int.TryParse(data[14], out int HP_Cur);
				hpChanged = HP_Cur - HP_CurPrev;
				if (hpChanged < 0) 
				{
					hpChanged = 0;
				}
			}

			// Both flags 0 means a DoT tick; 5 and 12 with ability 0 means a HoT tick.
			if (actoriscat == 0 && targetiscat == 0)
			{
				entry.swingtype = SwingTypeEnum.DoT;
				bSimulated = _dotSimulator.ProcessFullDoTTick(entry, abilityID, targetID, targetName, HP, false, hpChanged);
			}
			else if (actoriscat == 5 && targetiscat == 12 && abilityID == 0)
			{
				entry.swingtype = SwingTypeEnum.HoT;
				bSimulated = _dotSimulator.ProcessFullDoTTick(entry, abilityID, targetID, targetName, HP, true, hpChanged);
			}
			else
			{
				// Any other flag combination counts as handled, so it is never traced.
				bSimulated = true;
			}

			if (!bSimulated)
			{
				System.Diagnostics.Trace.WriteLine(string.Join("|", data), "FFXIV_ACT_Plugin");
			}
		}
	}
}
