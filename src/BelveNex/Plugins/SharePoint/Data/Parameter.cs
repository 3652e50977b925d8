namespace BelveNex.Plugins.SharePoint.Data
{
    /// <summary>A workflow's initiation parameter; Type is Boolean, Integer, String or DateTime.</summary>
    public class Parameter
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
