/*
 * Exercises three pieces of the module API in-process: searched-column definitions with their
 * combos and value checks, URL parameter strings, and the page history. Each test builds its
 * objects fresh, so no state carries between tests.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;
using Xunit;

namespace Frame.Tests
{
	/// <summary>The rules of the module API's parts that modules build on, in-process.</summary>
	public class ApiRuleTests
	{
		/// <summary>
		/// Builds a new two-column set on each call. Position 0 is a numeric column that may be
		/// sorted, and position 1 is a date column that may not; the tests index these positions
		/// directly.
		/// </summary>
		private static SearchedColumns Columns()
		{
			var columns = new SearchedColumns();
			columns.AddColumn("IDPARTNER", "HeaderInfo_PartnerID", 'N', true);
			columns.AddColumn("CREATEDAT", "HeaderInfo_InsertDate", 'D', false);
			return columns;
		}

		[Fact]
		public void Searched_columns_fill_the_combos_with_list_positions()
		{
			var combo = new DropDownList();
			Columns().FillColumnCombo(combo, true);
			// After the empty-valued first entry, each entry's value is the column's list
			// position, not its database name.
			Assert.Equal(new[] { "(žádný)=", "ID partnera:=0", "Založeno:=1" }, combo.Items.Cast<ListItem>().Select(i => i.Text + "=" + i.Value));
			Assert.Equal("CREATEDAT", Columns().GetColumn(Columns().GetValFromName("CREATEDAT")).Name);
			// An unknown column name ends in null rather than an exception.
			Assert.Null(Columns().GetColumn(Columns().GetValFromName("NONE")));

			var sort = new DropDownList();
			SearchedColumns.FillSortOrderCombo(sort);
			Assert.Equal(new[] { "DESC", "ASC", "NOSORT" }, sort.Items.Cast<ListItem>().Select(i => i.Value));
			var text = new TextBox();
			SearchedColumns.SetSearchedValue(text, "");
			Assert.Equal("*", text.Text);
		}

		/// <summary>
		/// Traces of CheckAndNormData: ' 12,50 ' is trimmed and its comma becomes a dot, while
		/// 'x12' is kept as typed and adds one error line. On column 1, '5.3.2024' passes and the
		/// ISO form fails. DESC adds a second line because column 1 is not sortable, and '*' passes
		/// untouched.
		/// </summary>
		[Theory]
		[InlineData(0, " 12,50 ", "ASC", "12.50", "")]
		[InlineData(0, "x12", "NOSORT", "x12", "ID partnera:: neplatná hodnota.\r\n")]
		[InlineData(1, "5.3.2024", "NOSORT", "5.3.2024", "")]
		[InlineData(1, "2024-03-05", "DESC", "2024-03-05", "Založeno:: neplatná hodnota.\r\nZaloženo:: podle tohoto sloupce nelze řadit.\r\n")]
		[InlineData(1, "*", "NOSORT", "*", "")]
		public void Searched_values_are_checked_normalized_and_sorted_only_where_allowed(int column, string value, string order, string normal, string errors)
		{
			string error = "";
			((SearchedColumn)Columns()[column]).CheckAndNormData(order, ref value, ref error);
			Assert.Equal(new[] { normal, errors }, new[] { value, error });
		}

		[Fact]
		public void Url_parameters_read_back_as_the_frame_reads_them()
		{
			var pars = new AppUrlParameters { IdTab = null, PgUrl = "Ess/A b.ascx", FolderTypeCode = "EX", ClientSubmitTime = "2026/12/3/8/9/10" };
			pars.AddParameter("Name", "A&B");
			// Unencoded, the values go in raw, so the ampersand of A&B looks like a separator; the
			// null IdTab still gives an empty pair.
			Assert.Equal("IdTab=&PgUrl=Ess/A b.ascx&FolderTypeCode=EX&Name=A&B", pars.GetUrlParamString());
			Assert.Equal("IdTab=&PgUrl=Ess%2fA+b.ascx&FolderTypeCode=EX&Name=A%26B", new AppUrlParameters(pars).GetUrlParamString(true));
			// The slash-separated year/month/day/hour/minute/second string reads back as a
			// DateTime, and any other form reads back as null.
			Assert.Equal(new DateTime(2026, 12, 3, 8, 9, 10), pars.ClientSubmitTime);
			pars.ClientSubmitTime = "3.12.2026";
			Assert.Null(pars.ClientSubmitTime);
		}

		[Fact]
		public void History_keeps_the_last_five_pages_and_truncates_at_a_page()
		{
			var history = new History();
			foreach (string page in new[] { "A", "B", "C", "D", "E", "F" })
				history.InsertHItem(page, "");
			history.InsertParamHItem("C", "url-c");
			// Six inserts into the five-slot history drop A. Inserting C again with a parameter
			// updates its entry in place rather than adding one.
			Assert.Equal(new[] { "B", "C=url-c", "D", "E", "F" }, Enumerable.Range(0, 6).Select(history.GetHItem).Where(i => i != null)
				.Select(i => i.pageId + (i.pageParam.Length > 0 ? "=" + i.pageParam : "")));
			// Removing at D keeps only the pages before it, B and C.
			history.RemoveHItemsAt("D");
			Assert.Equal("C", history.GetHItem(1).pageId);
			Assert.Null(history.GetHItem(2));
		}
	}
}
