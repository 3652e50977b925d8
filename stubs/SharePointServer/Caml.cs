// The stand-in's evaluation of the CAML that the activities send: the view's scope, Where,
// OrderBy, ViewFields and RowLimit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SharePointServer
{
    public partial class Server
    {
        /// <summary>A field by internal or display name, or SharePoint's text for an unknown one.</summary>
        public Field GetField(SpList list, string name)
        {
            var field = list.Fields.FirstOrDefault(f => string.Equals(f.InternalName, name, StringComparison.OrdinalIgnoreCase))
                ?? list.Fields.FirstOrDefault(f => string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase));
            if (field == null)
                throw new SPException("Column '" + name + "' does not exist. It may have been deleted by another user.");
            return field;
        }

        public object Value(Item item, string internalName)
        {
            switch (internalName)
            {
                case "ID": return item.Id;
                case "Created": return item.Created;
                case "Modified": return item.Modified;
                case "Author": return item.Author;
                case "Editor": return item.Editor;
            }
            object value;
            return item.Values.TryGetValue(internalName, out value) ? value : null;
        }

        /// <summary>The items that a CAML view selects, in its order and within its row limit, and the fields it names (none when it names none).</summary>
        public List<Item> Query(SpList list, string caml, out List<Field> viewFields)
        {
            var view = string.IsNullOrWhiteSpace(caml) ? new XElement("View") : XElement.Parse(caml);
            var scope = (string)view.Attribute("Scope") ?? "";
            IEnumerable<Item> items = list.Items.Where(i => scope.StartsWith("Recursive") || i.Folder == null || i.Folder == list.RootFolder);
            var where = view.DescendantsAndSelf("Where").FirstOrDefault();
            if (where != null && where.Elements().Any())
                items = items.Where(i => Matches(list, i, where.Elements().First()));
            var orders = view.DescendantsAndSelf("OrderBy").Elements("FieldRef").ToList();
            if (orders.Any())
            {
                IOrderedEnumerable<Item> sorted = null;
                foreach (var order in orders)
                {
                    var name = GetField(list, (string)order.Attribute("Name")).InternalName;
                    var descending = string.Equals((string)order.Attribute("Ascending"), "FALSE", StringComparison.OrdinalIgnoreCase);
                    Func<Item, object> key = i => Value(i, name);
                    sorted = sorted == null ? (descending ? items.OrderByDescending(key) : items.OrderBy(key))
                        : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
                }
                items = sorted;
            }
            var limit = view.DescendantsAndSelf("RowLimit").FirstOrDefault();
            if (limit != null)
                items = items.Take(int.Parse(limit.Value.Trim()));
            viewFields = view.DescendantsAndSelf("ViewFields").Elements("FieldRef").Select(f => GetField(list, (string)f.Attribute("Name"))).ToList();
            return items.ToList();
        }

        private bool Matches(SpList list, Item item, XElement condition)
        {
            var op = condition.Name.LocalName;
            // Any number of children is accepted under And and Or here, whereas SharePoint's CAML
            // takes exactly two and needs nesting for more.
            if (op == "And")
                return condition.Elements().All(c => Matches(list, item, c));
            if (op == "Or")
                return condition.Elements().Any(c => Matches(list, item, c));
            var value = Value(item, GetField(list, (string)condition.Element("FieldRef").Attribute("Name")).InternalName);
            if (op == "IsNull" || op == "IsNotNull")
                return (value == null || value as string == "") == (op == "IsNull");
            var text = (string)condition.Element("Value") ?? "";
            if (value == null)
                return op == "Neq";
            var actual = Convert.ToString(value is DateTime ? ((DateTime)value).ToString("s") : value, CultureInfo.InvariantCulture);
            if (op == "Contains")
                return actual.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            if (op == "BeginsWith")
                return actual.StartsWith(text, StringComparison.OrdinalIgnoreCase);
            double a, b;
            DateTime d;
            // Dates compare with their time of day here; SharePoint's CAML ignores the time unless
            // the Value element sets IncludeTimeValue.
            int compare = double.TryParse(actual, NumberStyles.Any, CultureInfo.InvariantCulture, out a) && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out b)
                ? a.CompareTo(b)
                : value is DateTime && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? ((DateTime)value).CompareTo(d)
                : string.Compare(actual, text, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "Eq": return compare == 0;
                case "Neq": return compare != 0;
                case "Lt": return compare < 0;
                case "Gt": return compare > 0;
                case "Leq": return compare <= 0;
                case "Geq": return compare >= 0;
            }
            // Operators that SharePoint's CAML evaluates, such as In or DateRangesOverlap, end
            // with this error in the stub.
            throw new SPException("Cannot complete this action. Please try again.");
        }
    }
}
