/*
 * Abstract base for user controls that adds the current user's id and short name from
 * UserIdentity.Current, plus per-assembly resource lookup.
 */
using cz.belletix.isor.Frame;
using System.Resources;
using System.Reflection;
using log4net;

namespace NORSATIX.Isor.Web.UI.Controls
{
    public abstract class IsorUserControl : BaseControl
    {
        public long CurrentIdUser
        {
            get
            {
                return UserIdentity.Current.IdUser;
            }
        }

        public string CurrentUserName
        {
            get
            {
                return UserIdentity.Current.ShortName;
            }
        }

        #region Properties

        public new string CodeLanguage
        {
            get
            {
                if (mMainFrame != null)
                {
                    return mMainFrame.CodeLanguage;
                }
                return MainFrame.GetCodeLanguage();
            }
        }
        #endregion

        /// <summary>
        /// Reads from the resource set named by the first ResourceNameAttribute on the assembly of
        /// the runtime type's base type. With no attribute, it returns an empty string. A new
        /// ResourceManager is created on every call.
        /// </summary>
        public string GetResourceString(string key)
        {
            var currentType = GetType();
            var assembly = currentType.BaseType.Assembly;
            var resourceNameAttributes = assembly.GetCustomAttributes(typeof(ResourceNameAttribute), false);
            if (resourceNameAttributes.Length > 0)
            {
                var resourceNameAttribute = resourceNameAttributes[0] as ResourceNameAttribute;
                var resourceManager = new ResourceManager(resourceNameAttribute.Name, assembly);
                return resourceManager.GetString(key);
            }
            return string.Empty;
        }
    }
}
