using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public void CreateList(ListConstruct list)
        {
            throw new NotImplementedException();
        }

        public void UpdateList(ListConstruct list)
        {
            throw new NotImplementedException();
        }

        public void DeleteList(string title)
        {
            throw new NotImplementedException();
        }

        public List<FieldConstruct> DescribeList(string title)
        {
            throw new NotImplementedException();
        }

        public DataSet GetListItems(string title, string caml)
        {
            throw new NotImplementedException();
        }

        public void AddListItem(string title, List<CellDataConstruct> cells)
        {
            throw new NotImplementedException();
        }

        public void UpdateListItem(string title, string id, List<CellDataConstruct> cells)
        {
            throw new NotImplementedException();
        }

        public void RemoveListItem(string title, string ids, string caml)
        {
            throw new NotImplementedException();
        }
    }
}
