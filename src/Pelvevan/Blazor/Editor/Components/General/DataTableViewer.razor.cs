using Microsoft.AspNetCore.Components;
using System.Data;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class DataTableViewer : PelvevanSolutionComponentBase
    {
        /// <summary>The table shown, one column per DataColumn and one row per DataRow.</summary>
        [Parameter] public DataTable DataTable { get; set; }
    }
}
