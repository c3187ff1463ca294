/*
 * Thin facade that passes mail, user-group and URL requests to shared helpers, using the default
 * database connection and UserIdentity.Current.
 */
using cz.belletix.isor.Utils;
using NORSATIX.Isor.Common.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace cz.belletix.isor.Frame.Code
{
    public class ApplicationFacade
    {
        public bool SendEmail(string subject, string message, long userId, out Exception exception)
        {
            return Mail.SendEmail(Db.GetConnectionDB(), subject, message, userId, out exception);
        }

        public bool IsCurrentUserInGroup(string userGroupCode)
        {
            return RM.UserDb.IsCurrentInGroup(UserIdentity.Current, userGroupCode);
        }

        public DataSet GetUsersForUserGroup(string userGroupCode)
        {
            return RM.UserDb.GetUsersForUserGroup(UserIdentity.Current, userGroupCode);
        }

        /// <summary>
        /// Builds MainFrame.PgUrl, then "?", then the tab id, page URL and extra parameters, added
        /// in dictionary enumeration order. urlEncode is passed on to GetUrlParamString.
        /// </summary>
        public string GetUrl(string idTab, string pgUrl, bool urlEncode = false, Dictionary<string, string> parameters = null)
        {
            AppUrlParameters appUrlParameters = new AppUrlParameters()
            {
                IdTab = idTab,
                PgUrl = pgUrl
            };

            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    appUrlParameters.AddParameter(item.Key, item.Value);
                }
            }

            return string.Format("{0}{1}{2}", MainFrame.PgUrl, '?', appUrlParameters.GetUrlParamString(urlEncode));
        }
    }
}
