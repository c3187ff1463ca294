namespace Utils.Interfaces
{
	/// <summary>The signed-in user as the frame and its modules see it (UserIdentity.Current).</summary>
	public interface IUserIdentity
	{
		int IdUser { get; }
		int IdAdminUser { get; }
		string AuthName { get; }
		string LangCode { get; }
		string DisplayName { get; }
		string ShortName { get; }
	}
}
