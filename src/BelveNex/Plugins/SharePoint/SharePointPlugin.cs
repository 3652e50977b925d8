namespace BelveNex.Plugins.SharePoint
{
    /// <summary>The plug-in's definition, named by its runtime's Plugin attribute.</summary>
    public class SharePointPlugin
    {
    }
}
