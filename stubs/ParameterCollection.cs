// Stand-in for the maker's data library: the named parameters of a DBLib command (@NAME in the SQL).
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace cz.belletix.db
{
	public class ParameterCollection : List<MySqlParameter>
	{
		public ParameterCollection(DBLib db)
		{
		}

		private void AddValue(string name, object value)
		{
			Add(new MySqlParameter("@" + name, value ?? DBNull.Value));
		}

		public void AddLong(string name, object value)
		{
			AddValue(name, value == null || value == DBNull.Value ? (object)null : Convert.ToInt64(value));
		}

		public void AddInt(string name, int value)
		{
			AddValue(name, value);
		}

		public void AddString(string name, string value)
		{
			AddValue(name, value);
		}

		public void AddDateTime(string name, DateTime value)
		{
			AddValue(name, value);
		}
	}
}
