/*
 * Holds a named collection of Setting objects keyed by name and turns typed values into the text
 * each Setting stores. Numbers are formatted with the invariant culture where noted, strings are
 * wrapped in double quotes, and the array overloads join elements with commas and mark the Setting
 * as an array. Every add goes through addSetting, so adding a name that is already present makes
 * Dictionary.Add throw ArgumentException; call DeleteSetting first to replace a setting.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;

namespace SyroZo.Utilities.Configuration
{
	public class SettingsGroup
	{
		private string name;
		/// <summary>
		/// Keys are setting names, compared with the default string comparer, which is ordinal and
		/// case-sensitive.
		/// </summary>
		private Dictionary<string, Setting> settings = new Dictionary<string, Setting>();

		internal SettingsGroup(String name)
		{
			this.name = name;
		}

		/// <summary>
		/// A duplicate name in the list makes Dictionary.Add throw, so the constructor fails.
		/// </summary>
		internal SettingsGroup(String name,List<Setting> settings) {
			this.name = name;
			foreach (Setting setting in settings) {
				this.settings.Add(setting.Name, setting);
			}
		}

		public string Name {
			get { return name; }
		}

		public Dictionary<string, Setting> Settings {
			get { return settings; }
		}

		public void AddSetting(string name, int value)
		{
			this.addSetting(name, value.ToString(CultureInfo.InvariantCulture), false);
		}

		public void AddSetting(string name, float value)
		{
			this.addSetting(name, value.ToString(CultureInfo.InvariantCulture), false);
		}

		public void AddSetting(string name, bool value) {
			// bool.ToString writes True or False.
			this.addSetting(name, value.ToString(), false);
		}

		public void AddSetting(string name, String value)
		{
			value = assertStringQuotes(value);
			this.addSetting(name, value, false);
		}

		/// <summary>
		/// For the values 1, 2, 3 the stored text is 1,2,3, with no spaces and no trailing comma.
		/// </summary>
		public void AddSetting(string name, params int[] values)
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				builder.Append(values[i]);
				if (i < values.Length - 1)
					builder.Append(",");
			}
			this.addSetting(name, builder.ToString(), true);
		}

		public void AddSetting(string name, params float[] values)
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				builder.Append(values[i].ToString(CultureInfo.InvariantCulture));
				if (i < values.Length - 1)
					builder.Append(",");
			}
			this.addSetting(name, builder.ToString(), true);
		}

		public void AddSetting(string name, params bool[] values) {
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < values.Length; i++) {
				builder.Append(values[i]);
				if (i < values.Length - 1)
					builder.Append(",");
			}
			this.addSetting(name, builder.ToString(), true);
		}

		public void AddSetting(string name, params string[] values)
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				// Each element is quoted separately, so a and b are stored as "a","b".
				builder.Append(assertStringQuotes(values[i]));
				if (i < values.Length - 1)
					builder.Append(",");
			}
			this.addSetting(name, builder.ToString(), true);
		}

		public void DeleteSetting(string name) {
			settings.Remove(name);
		}

		/// <summary>
		/// Adds a quote only on a side that lacks one, so abc becomes "abc" and a value already
		/// quoted on both sides is left as it is. The value must not be null.
		/// </summary>
		private static string assertStringQuotes(string value)
		{
			if (!value.StartsWith("\""))
				value = "\"" + value;
			if (!value.EndsWith("\""))
				value = value + "\"";
			return value;
		}

		private void addSetting(string name, string value, bool isArray) {
			this.settings.Add(name, new Setting(name, value, isArray));
		}
	}
}
