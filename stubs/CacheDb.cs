// Stand-in for the maker's data library: a query's result kept in HttpRuntime.Cache for a while.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Caching;

namespace cz.belletix.db
{
	public class CacheDb
	{
		private readonly string key;

		public CacheDb(string key)
		{
			this.key = key;
		}

		public DataTable GetData(DBLib db, string sql, ParameterCollection pars)
		{
			return Cached(key, () => db.GetDataTable(sql, pars));
		}

		/// <summary>The rows mapped one by one, then shaped into the cached result.</summary>
		public static TResult GetData<TItem, TResult>(string key, DBLib db, string sql, ParameterCollection pars,
			Func<DataRow, TItem> map, Func<List<TItem>, TResult> shape)
		{
			return Cached(key, () => shape(db.GetDataTable(sql, pars).Rows.Cast<DataRow>().Select(map).ToList()));
		}

		private static T Cached<T>(string key, Func<T> load)
		{
			object cached = HttpRuntime.Cache.Get(key);
			if (cached is T)
				return (T)cached;
			T result = load();
			HttpRuntime.Cache.Insert(key, result, null, DateTime.Now.AddMinutes(10), Cache.NoSlidingExpiration);
			return result;
		}
	}
}
