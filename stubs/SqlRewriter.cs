// Part of the data-library stand-in: rewrites the three Oracle forms that MariaDB's Oracle mode does
// not run (the 'fm' TO_CHAR prefix, "a = t.c(+)" outer joins, CONNECT BY PRIOR … START WITH with LEVEL).
using System.Text.RegularExpressions;

namespace cz.belletix.db
{
	public static class SqlRewriter
	{
		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

		public static string Rewrite(string sql)
		{
			return OuterJoin(ConnectBy(FmFormat(sql)));
		}

		/// <summary>TO_CHAR(x, 'fmDD.MM.YYYY') prints day and month without leading zeros.</summary>
		private static string FmFormat(string sql)
		{
			return Regex.Replace(sql, @"TO_CHAR\(([^,()]+),\s*'fm([^']*)'\)", m => string.Format("DATE_FORMAT({0}, '{1}')",
				m.Groups[1].Value, m.Groups[2].Value.Replace("YYYY", "%Y").Replace("DD", "%e").Replace("MM", "%c")
					.Replace("HH24", "%k").Replace("MI", "%i")), Options);
		}

		/// <summary>Index of the bracket that closes (step 1) or opens (step -1) the level around pos.</summary>
		private static int Enclosing(string sql, int pos, int step)
		{
			int depth = 0;
			for (int i = pos; i >= 0 && i < sql.Length; i += step)
			{
				if (sql[i] == '(' || sql[i] == ')')
					depth += (sql[i] == '(') == (step > 0) ? 1 : -1;
				if (depth < 0)
					return i;
			}
			return step > 0 ? sql.Length : -1;
		}

		private static string ConnectBy(string sql)
		{
			Match connect = Regex.Match(sql, @"\bCONNECT\s+BY\s+PRIOR\b", Options);
			if (!connect.Success)
				return sql;
			int start = Enclosing(sql, connect.Index, -1) + 1, end = Enclosing(sql, connect.Index, 1);
			Match m = Regex.Match(sql.Substring(start, end - start), @"^\s*SELECT\s+(?<cols>.*?)\s+FROM\s+(?<src>.*)\s+CONNECT\s+BY\s+PRIOR\s+(?<p>\w+)\s*=\s*(?<c>\w+)\s+START\s+WITH\s+(?<cond>.*)$", Options);
			string block = string.Format(@"WITH RECURSIVE cb_src AS (SELECT * FROM {0}),
				cb AS (SELECT cb_src.*, 1 AS cb_level FROM cb_src WHERE {1}
					UNION ALL SELECT cb_src.*, cb.cb_level + 1 FROM cb_src JOIN cb ON cb_src.{2} = cb.{3})
				SELECT {4} FROM cb", m.Groups["src"].Value, m.Groups["cond"].Value, m.Groups["c"].Value, m.Groups["p"].Value,
				Regex.Replace(m.Groups["cols"].Value, @"\bLEVEL\b", "cb_level", Options));
			return sql.Substring(0, start) + block + sql.Substring(end);
		}

		/// <summary>"FROM A a, T t, … WHERE … AND a.x = t.y(+)" becomes "FROM (A a, …) LEFT JOIN T t ON a.x = t.y WHERE …".</summary>
		private static string OuterJoin(string sql)
		{
			Match cond = Regex.Match(sql, @"\s+AND\s+([\w.]+)\s*=\s*(\w+)\.(\w+)\s*\(\+\)", Options);
			if (!cond.Success)
				return sql;
			string alias = cond.Groups[2].Value;
			sql = sql.Remove(cond.Index, cond.Length);
			Match table = Regex.Match(sql, @",\s*(\w+)\s+" + alias + @"\b(?=\s*,)", Options);
			sql = sql.Remove(table.Index, table.Length);
			int from = Regex.Match(sql, @"\bFROM\b", Options).Index + 4, where = from;
			for (int depth = 0; depth > 0 || string.Compare(sql, where, "WHERE", 0, 5, true) != 0; where++)
				depth += sql[where] == '(' ? 1 : sql[where] == ')' ? -1 : 0;
			return string.Format("{0} ({1}) LEFT JOIN {2} {3} ON {4} = {3}.{5} {6}", sql.Substring(0, from), sql.Substring(from, where - from),
				table.Groups[1].Value, alias, cond.Groups[1].Value, cond.Groups[3].Value, sql.Substring(where));
		}
	}
}
