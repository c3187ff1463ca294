using System.Resources;

namespace cz.belletix.isor.Utils
{
	public static class Resource
	{
		private static readonly ResourceManager strings = new ResourceManager("cz.belletix.isor.Frame.Resources.Strings", typeof(Resource).Assembly);

		/// <summary>The frame's text for the key, the key itself when there is none.</summary>
		public static string GetString(string key)
		{
			return strings.GetString(key) ?? key;
		}

		public static string GetImagePath(string fileName)
		{
			return Util.AppPathWithSlash() + "images/" + fileName;
		}
	}
}
