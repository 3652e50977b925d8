/*
 * Lists, creates, updates and deletes the subsites of the connected site and runs searches, each
 * as one REST request made through Request.
 */
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Constructs;

namespace BelveNex.Plugins.SharePoint.Client
{
    /// <summary>Site URLs are passed as given (a name under the connected site, or a server-relative or absolute URL); the server resolves them.</summary>
    public partial class ObjectModelClient
    {
        public List<SiteConstruct> GetSites()
        {
            return Request("GET", "_api/web/webs").ToObject<List<SiteConstruct>>();
        }

        public List<SearchResultConstruct> Search(SearchConstruct search)
        {
            // The query goes inside single quotes, so Escape doubles any quote first: a query of
            // it's becomes querytext='it''s' before percent-encoding.
            return Request("GET", "_api/search/query?querytext='" + Escape(search.Query) + "'&rowlimit=" + search.RowLimit +
                "&trimduplicates=" + search.TrimDuplicates).ToObject<List<SearchResultConstruct>>();
        }

        public SiteConstruct CreateSite(SiteConstruct site)
        {
            return Request("POST", "_api/web/webinfos/add", site).ToObject<SiteConstruct>();
        }

        public void UpdateSite(SiteConstruct site)
        {
            // Only Url, Title and Description are sent; other SiteConstruct values are left out.
            Request("POST", "_api/web/webs/update", new { site.Url, site.Title, site.Description });
        }

        public void DeleteSite(string url)
        {
            Request("POST", "_api/web/webs/delete", new { Url = url });
        }
    }
}
