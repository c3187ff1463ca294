// Stand-in for AjaxControlToolkit's ToolkitScriptManager (not served on NuGet): the plain ScriptManager.
namespace AjaxControlToolkit
{
	public class ToolkitScriptManager : System.Web.UI.ScriptManager
	{
	}
}
