/*
 * Holds the parts of a frame URL and turns them back into a query string. The four named strings
 * never hold null, since their setters replace null with "". The copy constructor duplicates a
 * source together with its extra name/value pairs, so the copy's list can grow on its own.
 * GetUrlParamString always writes IdTab and PgUrl, adds the two folder values only when they are
 * non-empty, and then writes the extras in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace cz.belletix.isor.Utils
{
	/// <summary>
	/// Parameters of a frame URL (MainFrame.aspx?IdTab=…&amp;PgUrl=…). Unset strings read back as "".
	/// </summary>
	public class AppUrlParameters
	{
		/// <summary>
		/// Single-letter fields accept one or two digits, so the parts need no zero padding.
		/// </summary>
		public const string ClientTimeFormat = "yyyy/M/d/H/m/s";

		private string idTab = string.Empty;
		private string pgUrl = string.Empty;
		private string idFolderType = string.Empty;
		private string folderTypeCode = string.Empty;
		private object clientSubmitTime;
		private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

		public AppUrlParameters()
		{
		}

		public AppUrlParameters(AppUrlParameters source)
		{
			idTab = source.idTab;
			pgUrl = source.pgUrl;
			idFolderType = source.idFolderType;
			folderTypeCode = source.folderTypeCode;
			clientSubmitTime = source.clientSubmitTime;
			parameters.AddRange(source.parameters);
		}

		public string IdTab
		{
			get { return idTab; }
			set { idTab = value ?? string.Empty; }
		}

		public string PgUrl
		{
			get { return pgUrl; }
			set { pgUrl = value ?? string.Empty; }
		}

		public string IdFolderType
		{
			get { return idFolderType; }
			set { idFolderType = value ?? string.Empty; }
		}

		public string FolderTypeCode
		{
			get { return folderTypeCode; }
			set { folderTypeCode = value ?? string.Empty; }
		}

		/// <summary>The client's submit time: set from the ClientTime URL value (yyyy/M/d/H/m/s), read as a DateTime or null.</summary>
		public object ClientSubmitTime
		{
			get { return clientSubmitTime; }
			set
			{
				DateTime time;
				// A string that does not parse becomes null instead of throwing; any other value,
				// including a DateTime or null, is kept as given.
				if (value is string)
					clientSubmitTime = DateTime.TryParseExact((string)value, ClientTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? (object)time : null;
				else
					clientSubmitTime = value;
			}
		}

		public void AddParameter(string name, string value)
		{
			// Duplicate names are kept, and each one is written as its own pair.
			parameters.Add(new KeyValuePair<string, string>(name, value));
		}

		public string GetUrlParamString(bool urlEncode = false)
		{
			List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("IdTab", idTab),
				new KeyValuePair<string, string>("PgUrl", pgUrl)
			};
			if (idFolderType.Length > 0)
				all.Add(new KeyValuePair<string, string>("IdFolderType", idFolderType));
			if (folderTypeCode.Length > 0)
				all.Add(new KeyValuePair<string, string>("FolderTypeCode", folderTypeCode));
			all.AddRange(parameters);
			// Only the values are encoded, and only when urlEncode is true; the names are always
			// written as given.
			return string.Join("&", all.ConvertAll(p => p.Key + "=" + (urlEncode ? HttpUtility.UrlEncode(p.Value) : p.Value)));
		}
	}
}
