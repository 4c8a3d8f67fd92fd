// Stands in for the product's tax engine: a view binder, which reads one form's values entity by entity and sheet by sheet.
using System;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ViewMeta;

namespace MELRILIX.Tax.Library.ServerRuntime.View
{
    public interface IViewBinder2 : IDisposable
    {
        string FormName { get; }

        /// <summary>How this (overflow) binder's sheets print relative to the parent form.</summary>
        OverflowType OverflowType { get; }

        uint[] GetEntities();

        /// <summary>Moves to the entity and sheet; a sheet of 0 or less means the entity's first sheet.</summary>
        void SetCurrent(uint entity, int sheet);

        uint GetCurrentEntity();

        int GetCurrentSheet();

        int[] GetSheetsForCurrentEntity();

        /// <summary>The typed value of the field on the current sheet (StringField, DoubleField or IntField).</summary>
        object GetValue(int fieldIndex);

        bool HasData(List<short> fieldIndexes);

        bool HasDataForPrint();

        IViewMeta GetViewMeta();

        void ClearViewMeta();

        /// <summary>The form instance of the current entity (a Form), with the form it is attached to.</summary>
        object GetHomeForm();

        /// <summary>The occurrence of the linked form shown by a link-collection field on the current sheet; 0 for none.</summary>
        uint GetLinkFormOcc(int fieldIndex);

        /// <summary>Occurrences of the linked form in the link collection for the current entity.</summary>
        int GetOccCountWithVirtuals(int linkCollectionIndex);

        /// <summary>Spreads the entity's link-collection rows over its sheets.</summary>
        void ApplyWrapDown(uint entity);

        /// <summary>A binder over the overflow sheets when the current entity's rows exceed a page; otherwise null.</summary>
        IViewBinder2 DoesCurrentEntityOverflow();
    }

    public interface IViewBinderProvider
    {
        /// <summary>Null when the tax system has no form of that name.</summary>
        IViewBinder2 GetViewBinder(string formName, IReturn taxReturn);
    }

    public enum OverflowType
    {
        /// <summary>Overflow sheets print before the parent form.</summary>
        EXTERNAL_OVERFLOW,

        /// <summary>Overflow sheets print after the parent form.</summary>
        OVERFLOW_WITHIN
    }
}
