/*
 * Loads what a user may reach, granted through user groups that are valid at the current time.
 * Tabs are visible subsystems holding at least one valid menu item granted to the user. Allowed
 * pages are forms granted to the user's groups. Menu items for one tab come from a hierarchical
 * query and are then assembled into a tree. Each result goes through CacheDb under a key that
 * includes the user id and, for menus, the tab code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using cz.belletix.db;
using static cz.belletix.isor.Frame.MainPage;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	public class UserRightsDb
	{
		private const string cacheMenuItems = "MenuItems";
		private const string cachePages = "Pages";
		private const string cacheTabs = "Tabs";

		public static DataTable GetUserTabs(DBLib db, int idUser)
		{
			// Key e.g. "Tabs_42"; the subquery counts granted valid menu items in each subsystem,
			// and a subsystem with none is left out.
			CacheDb cache = new CacheDb(string.Format("{0}_{1}", cacheTabs, idUser));
			ParameterCollection pars = new ParameterCollection(db);
			pars.AddInt("IDUSER", idUser);
			return cache.GetData(db
				, @"SELECT S.Code IdTab, S.Name, S.DefaultPage, S.UrlParams, S.TabImage, S.SelTabImage
					FROM RM_SUBSYSTEM S 
					WHERE S.VISIBLE = 'Y' 
						AND (SELECT COUNT(1) 
							FROM RM_MENUITEM MI 
							JOIN RM_MENUITEMUSERGROUPRIGHT MIR ON (MI.IDMENUITEM = MIR.IDMENUITEM) 
							JOIN RM_USERINGROUP UIG ON (MIR.IDUSERGROUP = UIG.IDUSERGROUP) 
							WHERE MI.IDSUBSYSTEM = S.IDSUBSYSTEM 
								AND UIG.IDUSER = @IDUSER 
								AND MI.VALID = 'Y' 
								AND SYSDATE BETWEEN UIG.VALIDFROM AND UIG.VALIDTO 
								AND SYSDATE BETWEEN MIR.VALIDFROM AND MIR.VALIDTO) > 0 
					  ORDER BY S.OrderN"
				, pars);
		}

		public static DataTable GetUserAllowedPages(DBLib db, int idUser)
		{
			CacheDb cache = new CacheDb(string.Format("{0}_{1}", cachePages, idUser));
			ParameterCollection pars = new ParameterCollection(db);
			pars.AddInt("IdUser", idUser);
			// DISTINCT collapses forms granted through more than one group into a single row.
			return cache.GetData(db
				, @"SELECT DISTINCT F.IdForm, F.Page, F.IdentForm FROM RM_USERINGROUP        UIG JOIN RM_FORMUSERGROUPRIGHT	UGR ON UGR.IdUserGroup = UIG.IDUserGroup JOIN RM_FORM				F ON F.IdForm = UGR.IdForm WHERE UIG.IdUser = @IdUser AND SYSDATE BETWEEN UIG.ValidFrom AND UIG.ValidTo AND SYSDATE BETWEEN UGR.ValidFrom AND UGR.ValidTo"
				, pars);
		}

		public static List<MenuItem> GetUserMenuItems(int idUser, String idTab)
		{
			DBLib db = Db.GetConnectionDB();
			// e.g. "MenuItems_42_ADM"; the tab code is compared case-insensitively in SQL but
			// stays as given in the key.
			string cacheKey = string.Format("{0}_{1}_{2}", cacheMenuItems, idUser, idTab);
			ParameterCollection pars = new ParameterCollection(db);

			pars.AddInt("IDUSER", idUser);
			pars.AddString("aSubsystemCode", idTab);
			pars.AddDateTime("vNow", DateTime.Now);
			// The inner query walks from root items (no IdMenuItemOver) down with CONNECT BY, and
			// the outer join on RM_FORM keeps items without a form, whose Page then becomes an
			// empty string. Rows are ordered by tree level, then ORDERN.
			return CacheDb.GetData(cacheKey, db,
				@"SELECT M.IdMenuItem, M.IdMenuItemOver, M.NAME, F.Page, M.UrlParams, M.IsSubMenu 
				  FROM RM_MENUITEM M, RM_FORM F,
				   (SELECT LEVEL lev, IdMenuItem
						FROM (SELECT DISTINCT M.IdMenuItem, M.IdMenuItemOver
								FROM RM_USERINGROUP            UIG,
									 RM_MENUITEMUSERGROUPRIGHT UGR,
									 RM_MENUITEM               M,
									 RM_SUBSYSTEM              S
							   WHERE UPPER(S.Code) = UPPER(@aSubsystemCode)
								 AND S.IdSubsystem = M.IdSubsystem
								 AND UIG.IdUser = @IDUSER
								 AND @vNow BETWEEN UIG.ValidFrom AND UIG.ValidTo
								 AND UIG.IdUserGroup = UGR.IdUserGroup
								 AND @vNow BETWEEN UGR.ValidFrom AND UGR.ValidTo
								 AND UGR.IdMenuItem = M.IdMenuItem
								 AND M.VALID = 'Y') RS
					  CONNECT BY PRIOR IdMenuItem = IdMenuItemOver
					   START WITH IdMenuItem IN
								  (SELECT IdMenuItem FROM RM_MENUITEM
									WHERE IdMenuItemOver IS NULL)) RS2
				   WHERE RS2.IdMenuItem = M.IdMenuItem
					 AND M.IdForm = F.IdForm(+)
					 AND M.VALID = 'Y'
				   ORDER BY RS2.lev, ORDERN, IdMenuItem",
				pars,
				(item) => new MenuItem(Convert.ToInt32(item["IdMenuItem"]),
				item["IdMenuItemOver"],
				item["Name"].ToString(),
				item["Page"].ToString(),
				item["UrlParams"].ToString(),
				item["IsSubMenu"].ToString().ToUpper() =="Y"),
				menu =>
				{
					// Only items flagged IsSubMenu become entries of the result; their children
					// and grandchildren are attached by ParentId, e.g. submenu 1 with child 5 and
					// grandchild 9 gives [1] with 1→5→9. Deeper levels are not attached.
					List<MenuItem> result = new List<MenuItem>();

					foreach (MenuItem subMenuItem in menu.Where(p => p.IsSubMenu == true))
					{
						result.Add(subMenuItem);
						List<MenuItem> children = menu.Where(p => p.ParentId == subMenuItem.Id).ToList();
						foreach (MenuItem childItem in children)
						{
							subMenuItem.Children.Add(childItem);
							List<MenuItem> grandchildren = menu.Where(p => p.ParentId == childItem.Id).ToList();
							childItem.Children.AddRange(grandchildren);
						}
					}

					return result;
				});
		}
	}
}
