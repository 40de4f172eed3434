using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyroZo.Utilities.Configuration
{
	/// <summary>
	/// A text file of named settings groups. Each group starts with its name in square brackets
	/// on a line of its own, followed by one Name=Value line per setting; array values are
	/// wrapped in curly braces, e.g. Resolution={1280,720}.
	/// </summary>
	public class ConfigFile
	{
		private Dictionary<string, SettingsGroup> settingGroups = new Dictionary<string, SettingsGroup>();

		/// <summary>
		/// Creates an empty file in memory.
		/// </summary>
		public ConfigFile()
		{
		}

		/// <summary>
		/// Reads the groups of a file written by Save. Lines that are neither a group name nor a
		/// setting of a group, such as blank ones, are skipped; a repeated group or setting name
		/// throws.
		/// </summary>
		public ConfigFile(string fileName)
		{
			string groupName = null;
			List<Setting> settings = null;
			foreach (string fileLine in File.ReadAllLines(fileName))
			{
				string line = fileLine.Trim();
				int equalsIndex = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					addGroup(groupName, settings);
					groupName = line.Substring(1, line.Length - 2);
					settings = new List<Setting>();
				}
				else if (settings != null && equalsIndex > 0)
				{
					string value = line.Substring(equalsIndex + 1).Trim();
					bool isArray = value.StartsWith("{") && value.EndsWith("}");
					if (isArray)
						value = value.Substring(1, value.Length - 2);
					settings.Add(new Setting(line.Substring(0, equalsIndex).Trim(), value, isArray));
				}
			}
			addGroup(groupName, settings);
		}

		public Dictionary<string, SettingsGroup> SettingGroups {
			get { return settingGroups; }
		}

		/// <summary>
		/// Adds an empty group; throws ArgumentException if the name already exists.
		/// </summary>
		public void AddSettingsGroup(string name)
		{
			settingGroups.Add(name, new SettingsGroup(name));
		}

		/// <summary>
		/// Writes every group and setting, replacing the file if it exists.
		/// </summary>
		public void Save(string fileName)
		{
			StringBuilder builder = new StringBuilder();
			foreach (SettingsGroup group in settingGroups.Values)
			{
				builder.AppendLine("[" + group.Name + "]");
				foreach (Setting setting in group.Settings.Values)
				{
					if (setting.IsArray)
						builder.AppendLine(setting.Name + "={" + setting.Value + "}");
					else
						builder.AppendLine(setting.Name + "=" + setting.Value);
				}
				builder.AppendLine();
			}
			File.WriteAllText(fileName, builder.ToString());
		}

		private void addGroup(string name, List<Setting> settings)
		{
			if (name != null)
				settingGroups.Add(name, new SettingsGroup(name, settings));
		}
	}
}
