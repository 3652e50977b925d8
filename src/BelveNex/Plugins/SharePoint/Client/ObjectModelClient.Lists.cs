using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.Types;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        private static string ListPath(string title)
        {
            return "_api/web/lists/GetByTitle('" + Escape(title) + "')";
        }

        public void CreateList(ListConstruct list)
        {
            Request("POST", "_api/web/lists", list);
        }

        /// <summary>Blank NewTitle and Description keep the current ones; RemoveColumns names the columns to drop, separated by commas.</summary>
        public void UpdateList(ListConstruct list)
        {
            Request("POST", ListPath(list.Title), list);
        }

        public void DeleteList(string title)
        {
            Request("DELETE", ListPath(title));
        }

        public List<FieldConstruct> DescribeList(string title)
        {
            return Request("GET", ListPath(title) + "/fields").ToObject<List<FieldConstruct>>();
        }

        /// <summary>A column for each field that the view's ViewFields name (else each field of the list) and a row for each item it returns.</summary>
        public DataSet GetListItems(string title, string caml)
        {
            return ToDataSet(Request("GET", ListPath(title) + "/items?ViewXml=" + Uri.EscapeDataString(caml ?? "")));
        }

        public void AddListItem(string title, List<CellDataConstruct> cells)
        {
            Request("POST", ListPath(title) + "/items", new { Cells = cells });
        }

        public void UpdateListItem(string title, string id, List<CellDataConstruct> cells)
        {
            Request("POST", ListPath(title) + "/items(" + Uri.EscapeDataString(id ?? "") + ")", new { Cells = cells });
        }

        /// <summary>Removes the items whose ID is among the comma-separated ids, within the items that the view returns.</summary>
        public void RemoveListItem(string title, string ids, string caml)
        {
            Request("POST", ListPath(title) + "/items/delete", new { Ids = ids, ViewXml = caml });
        }
    }
}
