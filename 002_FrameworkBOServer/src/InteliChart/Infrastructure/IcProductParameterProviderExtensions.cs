/*
 * Extension methods that read typed product parameters through an IProductParameterCache, first
 * swapping the caller's default for a built-in default from IcDefaultProductParameterValues.Values
 * when one is registered for the key. Each method looks the key up and replaces defaultValue with
 * the matching typed field. It then hands the key and that default to cache.GetValue. The chosen
 * default is used twice: it is returned when the cached record's field is null, and
 * ProductParameterCache uses it to build the record when the parameter has no database row.
 */
using FrameworkBO.Server.Interfaces.Util;
using FrameworkBO.Server.Interfaces.Caching;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

public static class IcProductParameterProviderExtensions
{
    public static bool GetBoolValue(this IProductParameterCache cache, string key, bool defaultValue = false)
    {
        // A key with no registered entry, or one mapped to null, leaves the caller's default
        // unchanged. An entry whose BoolValue is null is also ignored.
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.BoolValue.HasValue)
                defaultValue = defaultValues.BoolValue.Value;

        return cache.GetValue(key, defaultValue);
    }

    public static int GetIntValue(this IProductParameterCache cache, string key, int defaultValue = 0)
    {
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.IntValue.HasValue)
                defaultValue = defaultValues.IntValue.Value;


        return cache.GetValue(key, defaultValue);
    }

    public static string GetStringValue(this IProductParameterCache cache, string key, string defaultValue = null)
    {
        // Unlike the other readers, a registered entry always replaces the default, even when its
        // StringValue is null. For example, GetStringValue(key, "x") on a key registered with a
        // null string passes null to the cache.
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            defaultValue = defaultValues.StringValue;


        return cache.GetValue(key, defaultValue);
    }

    public static decimal GetDecimalValue(this IProductParameterCache cache, string key, decimal defaultValue = 0.0M)
    {
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.DecimalValue.HasValue)
                defaultValue = defaultValues.DecimalValue.Value;
        return cache.GetValue(key, defaultValue);
    }

    /// <summary>
    /// Guid has no optional default, so every caller must supply one.
    /// </summary>
    public static Guid GetGuidValue(this IProductParameterCache cache, string key, Guid defaultValue)
    {
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.GuidValue is { } value)
                defaultValue = value;


        // A Guid read uses the default only when the stored GuidValue is null.
        return cache.GetValue( key, defaultValue);
    }

    public static double GetDoubleValue(this IProductParameterCache cache, string key, double defaultValue = 0.0)
    {
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.DoubleValue.HasValue)
                defaultValue = defaultValues.DoubleValue.Value;

        return cache.GetValue(key, defaultValue);

    }

    /// <summary>
    /// When the key has no database row, ProductParameterCache finds no assignment for DateTime?
    /// and caches an empty record. A read then returns whatever default that call passes.
    /// GetDateValue behaves the same way for NeoDate?.
    /// </summary>
    public static DateTime? GetDateTimeValue(this IProductParameterCache cache, string key, DateTime? defaultValue = null)
    {
        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.DateTimeValue.HasValue)
                defaultValue = defaultValues.DateTimeValue.Value;

        return cache.GetValue(key, defaultValue);
    }

    public static NeoDate? GetDateValue(this IProductParameterCache cache, string key, NeoDate? defaultValue = null)
    {

        if (IcDefaultProductParameterValues.Values.TryGetValue(key, out var defaultValues) && defaultValues != null)
            if (defaultValues.DateValue.HasValue)
                defaultValue = defaultValues.DateValue.Value;

        return cache.GetValue(key, defaultValue);
    }
}
