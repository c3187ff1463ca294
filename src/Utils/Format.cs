/*
 * Formats and checks dates and numbers typed by users, and shows dates as d.M.yyyy without leading
 * zeros.
 */
using System;
using System.Globalization;

namespace cz.belletix.isor.Utils
{
	public static class Format
	{
		public const string DateFormat = "d.M.yyyy";
		public const char TypeNumber = 'N';
		public const char TypeDate = 'D';

		public static string DateToString(object date)
		{
			return date == null || date == DBNull.Value ? string.Empty : Convert.ToDateTime(date).ToString(DateFormat);
		}

		public static string DateToStringShort(string date)
		{
			DateTime value;
			// A string that does not parse under the current culture is returned unchanged.
			return DateTime.TryParse(date, out value) ? value.ToString(DateFormat) : date;
		}

		/// <summary>Checks a searched value against the column type (N number, D date, else text) and writes back its normal form.</summary>
		public static bool CheckAndNormalize(ref string value, char type)
		{
			string text = value.Trim();
			decimal number;
			DateTime date;
			switch (char.ToUpper(type))
			{
				case TypeNumber:
					// A comma is read as the decimal point, so " 1,5 " becomes "1.5"; a comma used
					// as a thousands separator then yields two dots and fails.
					if (!decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
						return false;
					value = number.ToString(CultureInfo.InvariantCulture);
					return true;
				case TypeDate:
					// Only the day.month.year order parses, and the date is then written back in
					// that pattern without leading zeros.
					if (!DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						return false;
					value = date.ToString(DateFormat);
					return true;
				default:
					// Any other type accepts every value and only trims it.
					value = text;
					return true;
			}
		}
	}
}
