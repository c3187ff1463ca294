/*
 * Describes the columns a search form can filter and sort on, and fills its DropDownList controls.
 * SearchedColumns is an ArrayList of SearchedColumn whose combo item values are list positions as
 * strings. GetColumn and GetValFromName convert between those position strings and columns, so the
 * list order must not change after a combo is filled. The operator and order constants are the
 * item values of the other combos, and CheckAndNormData validates one chosen value and sort order.
 */
namespace cz.belletix.isor.Frame
{
	using cz.belletix.isor.Utils;
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
  using cz.belletix.db;

  public class SearchedColumn
  {
    public string Name;
    public string Description;
    public char Type;
    public bool AllowSorting;

    public SearchedColumn(String ColName, String ColDescription, char ColType, bool ColAllowSorting)
    {
      Name = ColName;
      Description = ColDescription;
      Type = ColType;
      AllowSorting = ColAllowSorting;
    }

    /// <summary>
    /// A value of "*" or blank means no filter and skips validation; otherwise
    /// Format.CheckAndNormalize may rewrite val according to Type. Each problem appends a localized
    /// message ending in CRLF, so several errors accumulate in errorMsg.
    /// </summary>
    public void CheckAndNormData(String order, ref string val, ref string errorMsg)
    {
      if (val.Trim() != "*" && val.Trim().Length > 0 && !Format.CheckAndNormalize(ref val, Type))
        errorMsg = errorMsg + Resource.GetString(Description) + Resource.GetString("PartSearch_InvalidValue") + "\r\n";
      if (!AllowSorting && order != SearchedColumns.OrderNone)
        errorMsg = errorMsg + Resource.GetString(Description) + Resource.GetString("PartSearch_CannotSort") + "\r\n";
    }
  }

  public class SearchedColumns : System.Collections.ArrayList
  {
    public void AddColumn(String ColName, String ColDescription, char ColType, bool ColAllowSorting)
    {
      this.Add(new SearchedColumn(ColName, ColDescription, ColType, ColAllowSorting));
    }

    /// <summary>
    /// An empty string, the value of the "none" item, gives null. A non-numeric string makes
    /// Convert.ToInt32 throw, and an index outside the list makes the indexer throw.
    /// </summary>
    public SearchedColumn GetColumn(String cbIndex)
    {
      if (cbIndex.Length > 0)
        return (SearchedColumn)this[Convert.ToInt32(cbIndex)];
      else
        return null;
    }

    public void FillColumnCombo(DropDownList cb, bool includeNoColumn)
    {
      cb.Items.Clear();
      if (includeNoColumn)
        cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_None"), ""));
      System.Collections.IEnumerator e = this.GetEnumerator();
      int index = 0;
      while (e.MoveNext())
      {
        SearchedColumn o = (SearchedColumn)e.Current;
        // The value is the column's position, e.g. the third column gets "2". The optional "none"
        // item has value "" and does not shift the numbering.
        cb.Items.Add(new ListItem(Resource.GetString(o.Description), Convert.ToString(index++)));
      }
    }

    /// <summary>
    /// Gives the first column whose Name matches, as its position string, or String.Empty if none
    /// matches, which GetColumn turns into null.
    /// </summary>
    public string GetValFromName(String colName)
    {
      System.Collections.IEnumerator e = this.GetEnumerator();
      int index = 0;
      while (e.MoveNext())
      {
        SearchedColumn o = (SearchedColumn)e.Current;
        if (o.Name == colName)
          return Convert.ToString(index);
        ++index;
      }
      return String.Empty;
    }

    /// <summary>
    /// Items are added without clearing, so calling this on a filled list appends them again.
    /// </summary>
    public static void FillOperatorCombo(DropDownList cb)
    {
      cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OperEq"), OperEq));
      cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OperNotEq"), OperNotEq));
    }

    public static void FillSortOrderCombo(DropDownList cb)
    {
      cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OrderDesc"), OrderDesc));
      cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OrderAsc"), OrderAsc));
      cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_NotOrder"), OrderNone));
    }

    /// <summary>
    /// Empty input is shown as "*", which CheckAndNormData treats as no filter.
    /// </summary>
    public static void SetSearchedValue(TextBox tb, String searchedValue)
    {
      if (searchedValue.Length > 0)
        tb.Text = searchedValue;
      else
        tb.Text = "*";
    }

    public const String OperEq = "=";
    public const String OperNotEq = "<>";
    public const String OrderDesc = "DESC";
    public const String OrderAsc = "ASC";
    /// <summary>
    /// OrderNone is the only order CheckAndNormData accepts for a column without AllowSorting.
    /// </summary>
    public const String OrderNone = "NOSORT";
  }
}
