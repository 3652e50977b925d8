/*
 * Gives the SharePoint plugin a COM-visible runtime type. It adds no members of its own, so all
 * behaviour comes from AmRuntime.
 */
using System;
using System.Runtime.InteropServices;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Constructs;

namespace BelveNex.Plugins.SharePoint.Runtime
{
    [Guid("7AED5BE8-52B9-4968-9610-59A7FDD64DAA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Plugin(DefinedBy = typeof(BelveNex.Plugins.SharePoint.SharePointPlugin))]
    public class SharePointPluginRuntime : AmRuntime
    {
    }
}
