/*
 * Base page offering resource lookups, a configured theme name and a page alert through
 * Util.Alert.
 */
using System;
using System.Configuration;
using System.Web.UI;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Summary description for BasePage.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        #region Static Methods

        public static string GetString(string name)
        {
            return Utils.Resource.GetString(name);
        }

        public static string GetImagePath(string filename)
        {
            return Utils.Resource.GetImagePath(filename);
        }
        #endregion

        #region PageTheme

        public static string PageTheme()
        {
            // Upper-cases the "Placement" app setting; if the setting is missing, ToUpper throws.
            return ConfigurationManager.AppSettings["Placement"].ToUpper();
        }
        #endregion

        #region Private Methods

        public void Alert(string text)
        {
            Util.Alert(this, text);
        }

        public string GetCurrentLanguageCode()
        {
            // Fixed to "CZ" regardless of the user's culture.
            return "CZ";
        }
        #endregion
    }
}
