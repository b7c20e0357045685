// Stand-in for DevExpress (not served by any registry here): DevExpress.Data summary types and field access.
using System;
using System.Reflection;

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public enum CustomSummaryProcess { Start, Calculate, Finalize }

    public partial class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryProcess SummaryProcess { get; internal set; }

        public object Item { get; internal set; }

        public object TotalValue { get; set; }
    }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    internal static class Reflect
    {
        private static PropertyInfo Prop(object record, string name) =>
            record == null || string.IsNullOrEmpty(name) ? null : record.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        internal static bool Has(object record, string name) => Prop(record, name) != null;

        internal static object Get(object record, string name) => Prop(record, name)?.GetValue(record);

        internal static void Set(object record, string name, object value)
        {
            var p = Prop(record, name);
            if (p == null || !p.CanWrite) return;
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            p.SetValue(record, value == null || t.IsInstanceOfType(value) ? value : Convert.ChangeType(value, t));
        }
    }
}
