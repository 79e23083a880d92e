// Stand-in for Syncfusion's data query types (namespace Syncfusion.Blazor.Data): a Query holding
// where-filters, and WhereFilter (field, operator, value, case/accent options, Or-groups). The
// stand-in dropdowns apply a Query to their items in memory (SfDropDownList.FilterAsync).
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
        internal string Condition { get; set; }
        internal bool IsComplex { get; set; }
        internal List<WhereFilter> predicates { get; set; }

        /// <summary>A filter that matches when any of <paramref name="filters"/> matches.</summary>
        public static WhereFilter Or(List<WhereFilter> filters) =>
            new WhereFilter { Condition = "or", IsComplex = true, predicates = filters ?? new List<WhereFilter>() };

        /// <summary>A filter that matches when all of <paramref name="filters"/> match.</summary>
        public static WhereFilter And(List<WhereFilter> filters) =>
            new WhereFilter { Condition = "and", IsComplex = true, predicates = filters ?? new List<WhereFilter>() };

        internal bool Matches(object item)
        {
            if (IsComplex)
            {
                var list = predicates ?? new List<WhereFilter>();
                return string.Equals(Condition, "or", StringComparison.OrdinalIgnoreCase)
                    ? list.Count == 0 || list.Any(p => p.Matches(item))
                    : list.All(p => p.Matches(item));
            }
            var actual = Normalize(SfUtil.Text(SfUtil.Field(item, Field)));
            var wanted = Normalize(SfUtil.Text(value));
            var cmp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return (Operator ?? "equal").ToLowerInvariant() switch
            {
                "contains" => actual.Contains(wanted, cmp),
                "startswith" => actual.StartsWith(wanted, cmp),
                "endswith" => actual.EndsWith(wanted, cmp),
                "notequal" => !string.Equals(actual, wanted, cmp),
                _ => string.Equals(actual, wanted, cmp)
            };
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
