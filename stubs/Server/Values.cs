// Stand-in for the web service the app syncs with (not available here): the value rules of its
// wire format, "1"/"0" bools, ISO-8601 UTC dates, numbers, and reading what the app sends in its
// device culture.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// Converts values between the app's wire forms and the stored form, and compares them.
	/// </summary>
	public static class Values
	{
		const string Iso = "yyyy-MM-ddTHH:mm:ssZ";

		// "Mar 5, 2024 03:40 PM": the app's date pattern for records, with English month names.
		static readonly Regex ClientDate = new Regex(@"^\s*(\S+?)\.?\s+(\d{1,2}),\s*(\d{4})\s+(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([ap]\.?\s?m\.?)?\s*$", RegexOptions.IgnoreCase);

		public static CultureInfo Culture(string acceptLanguage)
		{
			try
			{
				var name = (acceptLanguage ?? "").Split(',')[0].Split(';')[0].Trim();
				return name.Length == 0 ? CultureInfo.GetCultureInfo("en-US") : CultureInfo.GetCultureInfo(name);
			}
			catch (CultureNotFoundException)
			{
				return CultureInfo.GetCultureInfo("en-US");
			}
		}

		public static bool IsTrue(JToken v)
		{
			if (v == null || v.Type == JTokenType.Null)
			{
				return false;
			}
			if (v.Type == JTokenType.Boolean)
			{
				return v.Value<bool>();
			}
			var s = v.ToString().Trim().ToLowerInvariant();
			return s == "1" || s == "true" || s.StartsWith("y") || s == "t";
		}

		/// <summary>
		/// A value as the app sends it (or as the seed holds it), in the stored form for its kind.
		/// Values that can't be read are kept as they came.
		/// </summary>
		public static JToken Inbound(JToken v, char kind, CultureInfo culture)
		{
			if (v == null || v.Type == JTokenType.Null)
			{
				return JValue.CreateNull();
			}
			if (v.Type == JTokenType.Date)
			{
				v = new JValue(v.Value<DateTime>().ToUniversalTime().ToString(Iso, CultureInfo.InvariantCulture));
			}
			var s = v.ToString();
			switch (kind)
			{
				case 'b':
					return new JValue(IsTrue(v) ? "1" : "0");
				case 'd':
					if (s.Trim().Length == 0 || s == "0")
					{
						return JValue.CreateNull();
					}
					var d = ParseDate(s, culture, true);
					return d == null ? v : new JValue(d.Value.ToString(Iso, CultureInfo.InvariantCulture));
				case 'i':
				case 'L':
				case 'n':
					if (s.Trim().Length == 0)
					{
						return JValue.CreateNull();
					}
					var n = ParseNumber(v, culture);
					if (n == null)
					{
						return v;
					}
					return kind == 'n' ? new JValue(n.Value) : new JValue((long)Math.Round(n.Value));
				default:
					return v.Type == JTokenType.String ? v : new JValue(s);
			}
		}

		/// <summary>
		/// A stored value in the form the app reads: bools "1"/"0" (none → "0"), ids and counts as
		/// integers, numbers as numbers, dates ISO with Z.
		/// </summary>
		public static JToken Outbound(JToken v, char kind)
		{
			if (kind == 'b')
			{
				return new JValue(IsTrue(v) ? "1" : "0");
			}
			if (v == null || v.Type == JTokenType.Null)
			{
				return JValue.CreateNull();
			}
			return Inbound(v, kind, CultureInfo.InvariantCulture);
		}

		public static decimal? ParseNumber(JToken v, CultureInfo culture)
		{
			if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float)
			{
				return v.Value<decimal>();
			}
			if (v.Type == JTokenType.Boolean)
			{
				return v.Value<bool>() ? 1 : 0;
			}
			var s = v.ToString().Trim();
			decimal d;
			if (culture != null && decimal.TryParse(s, NumberStyles.Number, culture, out d))
			{
				return d;
			}
			if (decimal.TryParse(s, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out d))
			{
				return d;
			}
			if (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("false", StringComparison.OrdinalIgnoreCase))
			{
				return s.Length == 4 ? 1 : 0;
			}
			return null;
		}

		/// <summary>
		/// Reads ISO-8601, the app's "MMM d, yyyy hh:mm tt" (English or the culture's month
		/// names), or the culture's own date text. Text without a zone is UTC when utc is set
		/// (dates in records), otherwise local time (constraint values).
		/// </summary>
		public static DateTime? ParseDate(string s, CultureInfo culture, bool utc)
		{
			culture = culture ?? CultureInfo.InvariantCulture;
			var style = DateTimeStyles.AdjustToUniversal | (utc ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal);
			DateTime d;
			if (Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}") && DateTime.TryParse(s, CultureInfo.InvariantCulture, style, out d))
			{
				return d;
			}
			var m = ClientDate.Match(s);
			if (m.Success)
			{
				var month = MonthOf(m.Groups[1].Value, culture);
				if (month > 0)
				{
					int hour = int.Parse(m.Groups[4].Value);
					var ampm = m.Groups[7].Value.ToLowerInvariant();
					if (ampm.StartsWith("p") && hour < 12)
					{
						hour += 12;
					}
					else if (ampm.StartsWith("a") && hour == 12)
					{
						hour = 0;
					}
					var sec = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
					d = new DateTime(int.Parse(m.Groups[3].Value), month, int.Parse(m.Groups[2].Value), hour, int.Parse(m.Groups[5].Value), sec,
						utc ? DateTimeKind.Utc : DateTimeKind.Local);
					return d.ToUniversalTime();
				}
			}
			foreach (var c in new[] { culture, CultureInfo.GetCultureInfo("en-US"), CultureInfo.InvariantCulture })
			{
				if (DateTime.TryParse(s, c, style, out d))
				{
					return d;
				}
			}
			return null;
		}

		static int MonthOf(string name, CultureInfo culture)
		{
			name = name.Trim('.').ToLowerInvariant();
			foreach (var c in new[] { culture, CultureInfo.InvariantCulture })
			{
				foreach (var names in new[] { c.DateTimeFormat.AbbreviatedMonthNames, c.DateTimeFormat.AbbreviatedMonthGenitiveNames, c.DateTimeFormat.MonthNames })
				{
					for (int i = 0; i < 12; i++)
					{
						if (names[i].Trim('.').ToLowerInvariant() == name)
						{
							return i + 1;
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Compares a stored value with a value given as text, by the column's kind. Null when
		/// either side is missing or can't be read.
		/// </summary>
		public static int? Compare(JToken stored, string given, char kind, CultureInfo culture)
		{
			if (stored == null || stored.Type == JTokenType.Null || given == null)
			{
				return null;
			}
			switch (kind)
			{
				case 'b':
					return IsTrue(stored).CompareTo(IsTrue(new JValue(given)));
				case 'd':
					var a = ParseDate(stored.ToString(), CultureInfo.InvariantCulture, true);
					var b = ParseDate(given, culture, false);
					return a == null || b == null ? null : a.Value.CompareTo(b.Value);
				case 'i':
				case 'L':
				case 'n':
					var x = ParseNumber(stored, CultureInfo.InvariantCulture);
					var y = ParseNumber(new JValue(given), culture);
					return x == null || y == null ? null : x.Value.CompareTo(y.Value);
				default:
					return string.Compare(stored.ToString(), given, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// True when the two values name the same thing (ids compared as numbers).
		/// </summary>
		public static bool Same(JToken a, JToken b)
		{
			if (a == null || b == null || a.Type == JTokenType.Null || b.Type == JTokenType.Null)
			{
				return false;
			}
			var x = ParseNumber(a, CultureInfo.InvariantCulture);
			var y = ParseNumber(b, CultureInfo.InvariantCulture);
			if (x != null && y != null)
			{
				return x == y;
			}
			return string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		public static string Now()
		{
			return DateTime.UtcNow.ToString(Iso, CultureInfo.InvariantCulture);
		}

		public static bool IsBlank(JToken v)
		{
			return v == null || v.Type == JTokenType.Null || v.ToString().Length == 0;
		}

		public static string[] SplitList(string s)
		{
			return (s ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
		}
	}
}
