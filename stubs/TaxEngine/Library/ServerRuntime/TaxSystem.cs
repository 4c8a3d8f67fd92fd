// Stands in for the product's tax engine: a loaded tax system and the registry of loaded tax systems.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public class TaxSystem : ITaxSystem
    {
        private readonly TaxSystemInfo _info;

        public TaxSystem(TaxSystemInfo info)
        {
            _info = info;
        }

        public ITaxSystemInfo TaxSystemInfo
        {
            get { return _info; }
        }

        /// <summary>The concrete description, for the stand-in's own use.</summary>
        public TaxSystemInfo Info
        {
            get { return _info; }
        }

        public bool FormInstalled(ushort formNumber)
        {
            CatalogForm form = _info.FindForm(formNumber);
            return form != null && form.Installed;
        }

        /// <summary>Null when the tax system has no form of that number.</summary>
        public CatalogForm GetForm(ushort formNumber)
        {
            return _info.FindForm(formNumber);
        }

        public byte GetFxFormType(ushort formNumber)
        {
            return _info.FindForm(formNumber).FxType;
        }
    }

    /// <summary>The tax systems loaded so far, found by year, country and short code.</summary>
    public static class TaxSystemRegistry
    {
        private static readonly List<TaxSystem> Loaded = new List<TaxSystem>();

        public static void Register(TaxSystem taxSystem)
        {
            lock (Loaded)
            {
                Loaded.RemoveAll(t => Matches(t, taxSystem.Info.Year.ToString(), taxSystem.Info.ShortCode) && string.Equals(t.Info.Country, taxSystem.Info.Country, StringComparison.OrdinalIgnoreCase));
                Loaded.Add(taxSystem);
            }
        }

        public static TaxSystem Find(int year, string country, string shortCode)
        {
            lock (Loaded)
            {
                return Loaded.LastOrDefault(t => Matches(t, year.ToString(), shortCode) && string.Equals(t.Info.Country, country, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static TaxSystem Find(string year, string shortCode)
        {
            lock (Loaded)
            {
                return Loaded.LastOrDefault(t => Matches(t, year, shortCode));
            }
        }

        private static bool Matches(TaxSystem taxSystem, string year, string shortCode)
        {
            return taxSystem.Info.Year.ToString() == year && string.Equals(taxSystem.Info.ShortCode, shortCode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
