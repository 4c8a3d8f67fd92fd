// Stands in for the product's tax engine: the electronic-filing (ELF) settings of a return.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRILIX.Tax.Library.Shared
{
    public enum EfiMenu
    {
        Efi
    }

    public enum EfiState
    {
        Required,
        AlwaysTransmits
    }

    public class ElfSettingsManager
    {
        public ElfSettingsManager(ElfSettings settings)
        {
            ElfSettings = settings;
        }

        public ElfSettings ElfSettings { get; private set; }
    }

    public class ElfSettings
    {
        private readonly List<Tuple<string, EfiMenu, EfiState>> _states;

        /// <param name="states">Unit code, menu and state of each electronically filed unit.</param>
        public ElfSettings(List<Tuple<string, EfiMenu, EfiState>> states)
        {
            _states = states;
        }

        /// <summary>Codes of the units set to the given state on the given menu.</summary>
        public List<string> GetEfiStateUnits(EfiMenu menu, EfiState state)
        {
            return _states.Where(s => s.Item2 == menu && s.Item3 == state).Select(s => s.Item1).ToList();
        }
    }
}
