// Placeholder (areas C and E, deleted at merge): tax-engine shapes the Lite writers use.
using System;
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Shared
{
    public interface ITaxSystem
    {
    }

    public interface IReturn
    {
        ITaxSystem GetTaxSystem();
    }
}

namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public enum DataType
    {
        Check,
        Float,
        Money,
        Percent,
        PhoneNumber,
        SocialSecurityNumber
    }

    public class FieldProperties
    {
        public int FieldNumber { get; set; }
        public DataType DataType { get; set; }
    }
}

namespace MELRILIX.Tax.UI.ViewBinder.Interview
{
    using MELRILIX.Tax.Library.Shared;
    using MELRILIX.Tax.UI.Entities.FormDef;

    public class InterviewBinder : IDisposable
    {
        public class FormInfoPlaceholder
        {
            public List<byte> NoPrintPages { get; set; }
        }

        public InterviewBinder(ITaxSystem taxSystem, IReturn returnObject, string formName)
        {
        }

        public object this[int fieldNumber]
        {
            get { return null; }
        }

        public FieldProperties[] FieldProperties { get; set; }

        public FormInfoPlaceholder FormInfo { get; set; }

        public void EnabledFormattedDataSet()
        {
        }

        public void SetCurrentEntity(uint entity)
        {
        }

        public void SetCurrentSheet(int sheet)
        {
        }

        public void Dispose()
        {
        }
    }
}
