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
        public List<SiteConstruct> GetSites()
        {
            throw new NotImplementedException();
        }

        public List<SearchResultConstruct> Search(SearchConstruct search)
        {
            throw new NotImplementedException();
        }

        public SiteConstruct CreateSite(SiteConstruct site)
        {
            throw new NotImplementedException();
        }

        public void UpdateSite(SiteConstruct site)
        {
            throw new NotImplementedException();
        }

        public void DeleteSite(string url)
        {
            throw new NotImplementedException();
        }
    }
}
