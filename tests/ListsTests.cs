/*
 * Tests list and list-item activities against lists added directly to the root web. Seed builds a
 * generic list with a text Status column, a numeric column whose internal name "OrderAmount"
 * differs from its title "Order Amount", and three items. Each test runs one step and inspects
 * either the SpList object or the dataset the step returns. The root web is shared, so every test,
 * and every theory row, uses its own list title.
 */
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using SharePointServer;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class ListsTests
    {
        private readonly SharePointFixture sp;

        public ListsTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>A list with Status and Order Amount and three items: Chairs (Open, 120), Tables (Open, 900), Lamps (Closed, 45).</summary>
        private SpList Seed(string title)
        {
            // NewList supplies the base fields. The later checks count six of them (ID, Title,
            // Created, Modified, Author, Editor) before the two added here.
            var list = sp.Server.NewList(sp.Server.Root, title, "Seeded", "GenericList", 0);
            list.Fields.Add(new Field { InternalName = "Status", Title = "Status", Type = "Text" });
            // The internal name has no space and the title has one. Tests refer to this column
            // both ways.
            list.Fields.Add(new Field { InternalName = "OrderAmount", Title = "Order Amount", Type = "Number" });
            // The amounts are doubles, the type a Number field's value has in the model.
            foreach (var row in new[] { new object[] { "Chairs", "Open", 120.0 }, new object[] { "Tables", "Open", 900.0 }, new object[] { "Lamps", "Closed", 45.0 } })
            {
                // NextId++ gives the three items ids 1, 2 and 3 in insertion order.
                var item = new Item { Id = list.NextId++ };
                item.Values["Title"] = row[0];
                item.Values["Status"] = row[1];
                item.Values["OrderAmount"] = row[2];
                list.Items.Add(item);
            }
            sp.Server.Root.Lists.Add(list);
            return list;
        }

        private SpList Find(string title)
        {
            // Returns null when no list has the title, which DeleteListRemovesIt relies on. Throws
            // if two lists do.
            return sp.Server.Root.Lists.SingleOrDefault(l => l.Title == title);
        }

        [Fact]
        public void CreateListWithItsColumns()
        {
            sp.Run(sp.Step("CreateList", new
            {
                List = "Created", TemplateType = "Tasks", LaunchOption = "On", EnableVersioning = true, EnableAttachments = false,
                FieldList = new[] { new { SchemaXml = "<Field Type='Text' DisplayName='Status' Required='TRUE'/>" }, new { SchemaXml = "<Field Type='DateTime' DisplayName='Due Date!'/>" } }
            }));
            var list = Find("Created");
            // Skip(6) passes over the base fields. The internal name is built from DisplayName
            // without its space and "!", so "Due Date!" becomes "DueDate", while the title keeps
            // the text as given.
            Assert.Equal(new[] { "Status", "DueDate" }, list.Fields.Skip(6).Select(f => f.InternalName));
            // Required='TRUE' gives true, and a field without the attribute is not required.
            Assert.Equal(new[] { true, false }, list.Fields.Skip(6).Select(f => f.Required));
            Assert.Equal("Due Date!", list.Fields.Last().Title);
            Assert.Equal(new object[] { "Tasks", "On", true, false }, new object[] { list.BaseTemplate, list.QuickLaunch, list.EnableVersioning, list.EnableAttachments });
        }

        [Fact]
        public void UpdateListRenamesAddsAndDropsColumns()
        {
            var list = Seed("ToUpdate");
            sp.Run(sp.Step("UpdateList", new
            {
                List = "ToUpdate", NewTitle = "Updated", Description = "", QuickLaunch = false, EnableVersioning = true,
                ColumnConstruct = new[] { new { SchemaXml = "<Field Type='Number' Name='Qty' DisplayName='Quantity'/>" } }, RemoveColumns = "Status, Order Amount"
            }));
            // An empty Description leaves "Seeded" in place. QuickLaunch = false is stored as
            // "Off".
            Assert.Equal(new object[] { "Updated", "Seeded", "Off", true }, new object[] { list.Title, list.Description, list.QuickLaunch, list.EnableVersioning });
            // The added column's internal name comes from its Name attribute, "Qty", not from
            // DisplayName.
            Assert.Equal("Qty", list.Fields.Last().InternalName);
            // RemoveColumns is a comma-and-space separated list. It mixes the internal name
            // "Status" with the title "Order Amount", and both columns go.
            Assert.DoesNotContain(list.Fields, f => f.InternalName == "Status" || f.InternalName == "OrderAmount");
        }

        [Fact]
        public void DeleteListRemovesIt()
        {
            Seed("ToDelete");
            sp.Run(sp.Step("DeleteList", new { List = "ToDelete" }));
            Assert.Null(Find("ToDelete"));
        }

        [Fact]
        public void DescribeListGivesEachField()
        {
            Seed("Described");
            var fields = sp.Run(sp.Step("DescribeList", new { List = "Described", Dataset = "fields" })).Datasets["fields"];
            // 8 rows: the six base fields plus Status and OrderAmount.
            Assert.Equal(8, fields.Rows.Count);
            // Each row holds internal name, title, type and the required flag, in that order.
            Assert.Equal(new object[] { "OrderAmount", "Order Amount", "Number", false }, fields.Rows.Last());
        }

        [Fact]
        public void GetListItemsGivesEachFieldWithoutViewFields()
        {
            Seed("Read");
            var items = sp.Run(sp.Step("GetListItems", new { List = "Read", Dataset = "items" })).Datasets["items"];
            // Without ViewFields, every field is returned, base fields first and then the seeded
            // ones.
            Assert.Equal(new[] { "ID", "Title", "Created", "Modified", "Author", "Editor", "Status", "OrderAmount" }, items.Columns);
            Assert.Equal(3, items.Rows.Count);
        }

        /// <summary>
        /// Gt 100 on the title "Order Amount" keeps Chairs (120) and Tables (900) and drops Lamps
        /// (45). Descending OrderBy gives 900, 120, 45. RowLimit 1 keeps only the first item.
        /// </summary>
        [Theory]
        [InlineData("<Query><Where><Gt><FieldRef Name='Order Amount'/><Value Type='Number'>100</Value></Gt></Where></Query>", "Chairs,Tables")]
        [InlineData("<Query><OrderBy><FieldRef Name='OrderAmount' Ascending='FALSE'/></OrderBy></Query>", "Tables,Chairs,Lamps")]
        [InlineData("<RowLimit>1</RowLimit>", "Chairs")]
        public void GetListItemsFollowsTheQuery(string query, string titles)
        {
            // The expected titles become part of the list title, for example "QueryChairs,Tables",
            // so each row seeds its own list.
            Seed("Query" + titles);
            var items = sp.Run(sp.Step("GetListItems", new
            {
                List = "Query" + titles, Dataset = "items", Query = "<View>" + query + "<ViewFields><FieldRef Name='Title'/><FieldRef Name='OrderAmount'/></ViewFields></View>"
            })).Datasets["items"];
            Assert.Equal(new[] { "Title", "OrderAmount" }, items.Columns);
            // r[0] is Title, the first view field.
            Assert.Equal(titles, string.Join(",", items.Rows.Select(r => r[0])));
        }

        [Theory]
        [InlineData("Order Amount")]
        [InlineData("OrderAmount")]
        public void AddListItemByDisplayOrInternalName(string name)
        {
            var list = Seed("Add" + name);
            // The value arrives as the text "12.5" and must be stored as the double 12.5, whether
            // the column is named by title or internal name.
            sp.Run(sp.Step("AddListItem", new { List = "Add" + name, DataList = new[] { new { Name = "Title", Value = "Desks" }, new { Name = name, Value = "12.5" } } }));
            var item = list.Items.Last();
            // Id 4 follows the three seeded ids. The author is the connecting login.
            Assert.Equal(new object[] { 4, "Desks", 12.5, "admin" }, new[] { item.Id, item.Values["Title"], item.Values["OrderAmount"], item.Author });
        }

        [Fact]
        public void UpdateListItemChangesItsValues()
        {
            var list = Seed("ItemUpdate");
            // ID "2" is the second seeded item, which is list.Items[1].
            sp.Run(sp.Step("UpdateListItem", new { List = "ItemUpdate", ID = "2", DataList = new[] { new { Name = "Status", Value = "Shipped" } } }));
            Assert.Equal(new object[] { "Shipped", "admin" }, new[] { list.Items[1].Values["Status"], list.Items[1].Editor });
        }

        [Fact]
        public void RemoveListItemOnlyWithinTheQuery()
        {
            var list = Seed("Remove");
            // Only ids 1 and 3 are targeted, and only items the query matches (Status Open) are
            // removed. Item 1 goes, item 3 (Lamps, Closed) stays, and item 2 was never targeted,
            // leaving ids 2 and 3.
            sp.Run(sp.Step("RemoveListItem", new
            {
                List = "Remove", Id = "1,3", Query = "<View><Query><Where><Eq><FieldRef Name='Status'/><Value Type='Text'>Open</Value></Eq></Where></Query></View>"
            }));
            Assert.Equal(new[] { 2, 3 }, list.Items.Select(i => i.Id));
        }

        [Fact]
        public void RemoveListItemWithoutAQueryFindsIdsPastTheFirstRows()
        {
            var list = Seed("RemoveMany");
            // Adds blank items until NextId passes 30, so the list holds ids 1 to 30.
            while (list.NextId <= 30)
                list.Items.Add(new Item { Id = list.NextId++ });
            sp.Run(sp.Step("RemoveListItem", new { List = "RemoveMany", Id = "2,28" }));
            // Two of the 30 items are removed, leaving 28. Id 28 sits near the end of the list.
            Assert.Equal(28, list.Items.Count);
            Assert.DoesNotContain(list.Items, i => i.Id == 2 || i.Id == 28);
        }

        [Fact]
        public void ErrorsCarrySharePointsCases()
        {
            Seed("Taken");
            // An unknown title gives ErrorWrongTitle, with the title quoted in the message.
            var e = Assert.Throws<ActivityException>(() => sp.Run(sp.Step("GetListItems", new { List = "Nowhere", Dataset = "items" })));
            Assert.Equal(SharePointError.ErrorWrongTitle, e.Code);
            Assert.Contains("'Nowhere'", e.Message);
            // Id 99 lies outside the seeded ids 1 to 3.
            e = Assert.Throws<ActivityException>(() => sp.Run(sp.Step("UpdateListItem", new { List = "Taken", ID = "99", DataList = new[] { new { Name = "Status", Value = "x" } } })));
            Assert.Equal(SharePointError.ErrorItemNotExist, e.Code);
            // "taken" differs from the seeded "Taken" only in case, yet it still counts as an
            // existing list.
            e = Assert.Throws<ActivityException>(() => sp.Run(sp.Step("CreateList", new { List = "taken", FieldList = new object[0] })));
            Assert.Equal(SharePointError.ErrorListAlreadyExist, e.Code);
        }
    }
}
