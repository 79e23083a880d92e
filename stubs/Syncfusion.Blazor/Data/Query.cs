// Stand-in for Syncfusion's data query types (namespace Syncfusion.Blazor.Data): a Query holding
// where-filters, and WhereFilter (field, the "contains" operator, value, case/accent options,
// Or-groups). The stand-in dropdowns apply a Query to their items in memory
// (SfDropDownList.FilterAsync).
using System.Globalization;
using System.Text;

namespace Syncfusion.Blazor.Data
{
    public class Query
    {
        private readonly List<WhereFilter> filters = new();

        /// <summary>Adds a filter; items must match all filters added.</summary>
        public Query Where(WhereFilter filter)
        {
            if (filter != null) filters.Add(filter);
            return this;
        }

        internal IEnumerable<T> Apply<T>(IEnumerable<T> source) =>
            source.Where(item => filters.All(f => f.Matches(item)));
    }

    public class WhereFilter
    {
        public string Field { get; set; }
        public string Operator { get; set; }
#pragma warning disable IDE1006 // the callers write the lower-case name
        public object value { get; set; }
#pragma warning restore IDE1006
        public bool IgnoreCase { get; set; }
        public bool IgnoreAccent { get; set; }
        internal List<WhereFilter> predicates { get; set; }

        /// <summary>A filter that matches when any of <paramref name="filters"/> matches.</summary>
        public static WhereFilter Or(List<WhereFilter> filters) =>
            new WhereFilter { predicates = filters ?? new List<WhereFilter>() };

        internal bool Matches(object item)
        {
            if (predicates != null)
            {
                return predicates.Count == 0 || predicates.Any(p => p.Matches(item));
            }
            var actual = Normalize(SfUtil.Text(SfUtil.Field(item, Field)));
            var wanted = Normalize(SfUtil.Text(value));
            return actual.Contains(wanted, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        private string Normalize(string text)
        {
            if (!IgnoreAccent || string.IsNullOrEmpty(text)) return text ?? "";
            var sb = new StringBuilder();
            foreach (var c in text.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
