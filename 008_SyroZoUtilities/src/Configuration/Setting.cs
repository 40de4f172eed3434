using System.Globalization;

namespace SyroZo.Utilities.Configuration
{
	/// <summary>
	/// One named value of a settings group, kept as the text SettingsGroup formatted: strings in
	/// double quotes, single numbers in the invariant culture, booleans as True or False, and
	/// arrays as comma-separated items in the current culture.
	/// </summary>
	public class Setting
	{
		private string name;
		private string value;
		private bool isArray;

		public Setting(string name, string value, bool isArray)
		{
			this.name = name;
			this.value = value;
			this.isArray = isArray;
		}

		public string Name {
			get { return name; }
		}

		/// <summary>
		/// The value as stored, with the quotes of strings and the commas of arrays.
		/// </summary>
		public string Value {
			get { return value; }
		}

		public bool IsArray {
			get { return isArray; }
		}

		/// <summary>
		/// Reads True or False, in any letter case; anything else throws FormatException.
		/// </summary>
		public bool GetValueAsBoolean()
		{
			return bool.Parse(value);
		}

		public int GetValueAsInt32()
		{
			return int.Parse(value, CultureInfo.InvariantCulture);
		}

		public float GetValueAsSingle()
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the text without its enclosing double quotes.
		/// </summary>
		public string GetValueAsString()
		{
			return removeQuotes(value);
		}

		/// <summary>
		/// Parses each comma-separated item in the current culture, as SettingsGroup wrote it; an
		/// empty value gives an empty array.
		/// </summary>
		public int[] GetValueAsInt32Array()
		{
			string[] items = splitItems();
			int[] result = new int[items.Length];
			for (int i = 0; i < items.Length; i++)
				result[i] = int.Parse(items[i], CultureInfo.CurrentCulture);
			return result;
		}

		/// <summary>
		/// Splits at every comma and removes the quotes of each item, so items must not contain
		/// commas. An empty string was written as a lone quote and reads back empty.
		/// </summary>
		public string[] GetValueAsStringArray()
		{
			string[] items = splitItems();
			for (int i = 0; i < items.Length; i++)
				items[i] = removeQuotes(items[i]);
			return items;
		}

		private string[] splitItems()
		{
			if (value.Length == 0)
				return new string[0];
			return value.Split(',');
		}

		private static string removeQuotes(string text)
		{
			if (text.StartsWith("\""))
				text = text.Substring(1);
			if (text.EndsWith("\""))
				text = text.Substring(0, text.Length - 1);
			return text;
		}
	}
}
