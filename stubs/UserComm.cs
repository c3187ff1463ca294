// Stand-in for the user directory service: the employee is computed from the Windows account
// ("DOMAIN\name" gives the employee id "name").
namespace NORSATIX.Isor.Common.Services
{
	public class Employee
	{
		public string EmployeeId { get; set; }
		public string AuthName { get; set; }
	}

	public class UserComm
	{
		public Employee GetUser(string account)
		{
			return new Employee { EmployeeId = account.Substring(account.LastIndexOf('\\') + 1), AuthName = account };
		}
	}
}
