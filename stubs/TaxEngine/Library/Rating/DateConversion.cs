// Stands in for the product's tax engine: conversion of the engine's stored date numbers.
using System;

namespace MELRILIX.Tax.Library.Rating
{
    public static class DateConversion
    {
        /// <summary>
        /// Dates are stored as Julian dates in the form yyyyddd (year and day of year):
        /// 2024045 is 14 February 2024.
        /// </summary>
        public static DateTime ConvertJulianToGregorian(int julianDate)
        {
            return new DateTime(julianDate / 1000, 1, 1).AddDays((julianDate % 1000) - 1);
        }
    }
}
