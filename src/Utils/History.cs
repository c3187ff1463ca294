using System;
using System.Collections.Generic;

namespace cz.belletix.isor.Utils
{
	[Serializable]
	public class H_Item
	{
		public string pageId;
		public string pageParam;
	}

	/// <summary>The breadcrumb of the pages visited, the last five kept.</summary>
	[Serializable]
	public class History
	{
		public const string KEY_HISTORY = "History";
		public const string KEY_PAGEID = "History_PageId";
		public const string KEY_PAGENAME = "History_PageName";
		public const string KEY_FULLURL = "History_FullUrl";
		public const int MaxItems = 5;

		private readonly List<H_Item> items = new List<H_Item>();

		public void InsertHItem(string pageId, string pageParam)
		{
			items.Add(new H_Item { pageId = pageId, pageParam = pageParam });
			if (items.Count > MaxItems)
				items.RemoveAt(0);
		}

		/// <summary>Sets the URL of the page's item, when the page is in the history.</summary>
		public void InsertParamHItem(string pageId, string pageParam)
		{
			H_Item item = items.Find(i => i.pageId == pageId);
			if (item != null)
				item.pageParam = pageParam;
		}

		/// <summary>Drops the page's item and all that came after it.</summary>
		public void RemoveHItemsAt(string pageId)
		{
			int index = items.FindIndex(i => i.pageId == pageId);
			if (index >= 0)
				items.RemoveRange(index, items.Count - index);
		}

		public void RemoveAllHItems()
		{
			items.Clear();
		}

		public H_Item GetHItem(int index)
		{
			return index < items.Count ? items[index] : null;
		}
	}
}
