// Stands in for the product's tax engine: conversion of entered values to typed field values and to printed text.
using System;
using System.Globalization;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static class FieldValues
    {
        /// <summary>Amounts give a DoubleField (0 when blank), dates an IntField (Julian yyyyddd, 0 when blank), anything else a StringField.</summary>
        public static object ToTyped(CatalogField field, string raw)
        {
            switch (field.DataType)
            {
                case DataType.Money:
                case DataType.Float:
                case DataType.Percent:
                    return new DoubleField(ParseNumber(raw));
                case DataType.Date:
                    DateTime date;
                    return new IntField(TryParseDate(raw, out date) ? date.Year * 1000 + date.DayOfYear : 0);
                default:
                    return new StringField(raw);
            }
        }

        /// <summary>
        /// The text a form prints: amounts with group separators when _commas is 1 and cents when
        /// _pennies is 1, dates as MM/dd/yyyy, percentages times 100, text in upper case when
        /// _curUpper is 1. A blank value prints blank.
        /// </summary>
        public static string Format(CatalogField field, string raw, SystemVariable sysVars)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return string.Empty;
            }

            switch (field.DataType)
            {
                case DataType.Money:
                case DataType.Float:
                    string format = (sysVars._commas == 1 ? "#,##0" : "0") + (sysVars._pennies == 1 ? ".00" : string.Empty);
                    return ParseNumber(raw).ToString(format, CultureInfo.InvariantCulture);
                case DataType.Percent:
                    return (ParseNumber(raw) * 100).ToString("0.##", CultureInfo.InvariantCulture) + "%";
                case DataType.Date:
                    DateTime date;
                    return TryParseDate(raw, out date) ? date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : raw;
                default:
                    return sysVars._curUpper == 1 ? raw.ToUpperInvariant() : raw;
            }
        }

        private static double ParseNumber(string raw)
        {
            double value;
            return double.TryParse(raw, NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        internal static bool TryParseDate(string raw, out DateTime date)
        {
            return DateTime.TryParseExact(raw, new[] { "yyyy-MM-dd", "MM/dd/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
