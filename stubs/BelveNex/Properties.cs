// Stand-in for the host's binder property types that a file activity's binder holds.
namespace BelveNex.Plugins.Binders.Properties.File
{
    /// <summary>How a file attribute filters: ignored, must be set, or must be clear.</summary>
    public enum AttributeState
    {
        Ignore = 0,
        Set = 1,
        Clear = 2
    }

    /// <summary>A date that a file must be older or newer than, as the step gives it.</summary>
    public class DateTimeBinder
    {
        public string DateTimeExpression { get; set; }
    }

    /// <summary>The attribute states that a file filter checks when AttributeFilter is set.</summary>
    public class AttributesBinder
    {
        public string AttributeFilter { get; set; }
        public AttributeState ReadOnly { get; set; }
        public AttributeState Archive { get; set; }
        public AttributeState System { get; set; }
        public AttributeState Hidden { get; set; }
        public AttributeState Compression { get; set; }
        public AttributeState Encryption { get; set; }
    }
}
