// Placeholder (area C, deleted at merge): the tax-engine shapes the print data model calls.
using System;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ViewMeta;

namespace MELRILIX.Tax.Library.Shared
{
    public interface IReturn
    {
        IReturnInfo ReturnInfo { get; }

        string ReturnGUID { get; }

        SystemVariable SysVars { get; }

        MiscellaneousOptions MiscellaneousOptions { get; }

        ITaxSystem GetTaxSystem();

        object GetNamedProperty(string name);

        void SetNamedProperty(string name, object value);
    }

    public interface IReturnInfo
    {
        ITaxSystemInfo TaxSystemInfo { get; }

        string GetClientID();

        string GetReturnID();
    }

    public interface ITaxSystem
    {
        ITaxSystemInfo TaxSystemInfo { get; }
    }

    public interface ITaxSystemInfo
    {
        int Year { get; }

        string Country { get; }

        string ShortCode { get; }

        object GetNamedProperty(string name);
    }

    public class MiscellaneousOptions
    {
        public string GetValue(string name)
        {
            return null;
        }
    }

    public class GSetPackage
    {
    }

    public enum DiagnosticsPrintFilter
    {
        All,
        FilterDiagnosticsData
    }
}

namespace MELRILIX.Tax.Library.Rating
{
    public class SystemVariable
    {
        public double _prtCTLLines { get; set; }

        public bool PrintControl_Masking_EIN { get; set; }
    }
}

namespace MELRILIX.Tax.Library.ViewMeta
{
    public interface IViewMeta
    {
        BinderFieldMeta[] BinderFields { get; }
    }

    public class BinderFieldMeta
    {
        public int Index { get; set; }

        public short BoxNumber { get; set; }
    }
}

namespace MELRILIX.Tax.Library.ServerRuntime.View
{
    using MELRILIX.Tax.Library.Shared;

    public interface IViewBinder2 : IDisposable
    {
        uint[] GetEntities();

        void SetCurrent(uint entity, int sheet);

        bool HasData(List<short> fieldIndexes);

        bool HasDataForPrint();

        IViewMeta GetViewMeta();
    }

    public interface IViewBinderProvider
    {
        IViewBinder2 GetViewBinder(string formName, IReturn taxReturn);
    }
}

namespace MELRILIX.Tax.Library.ServerRuntime.K3Print
{
    public class EntityKeyInfo
    {
        public uint Entity { get; set; }

        public ushort Sheet { get; set; }
    }
}

namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public enum DataType : byte
    {
        Text,
        SocialSecurityNumber
    }

    public class FieldProperties
    {
        public DataType DataType { get; set; }
    }
}
