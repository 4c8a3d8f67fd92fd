// Stands in for the product's tax engine: Schedule K-3 printing (eligibility and entity groups for statement numbering).
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.ServerRuntime.K3Print
{
    public static class K3PrintManager
    {
        /// <summary>True when the return has data on a Schedule K-3 form.</summary>
        public static bool IsReturnEligible(IReturn taxReturn)
        {
            var loaded = (Return)taxReturn;
            return loaded.Instances.Any(i =>
            {
                CatalogForm form = loaded.TaxSystem.Info.FindForm(i.FormName);
                return form != null && form.K3 && i.Values.Values.Any(v => !string.IsNullOrWhiteSpace(v));
            });
        }
    }

    /// <summary>The forms of one entity group, by the form occurrence they attach to.</summary>
    public class EntityGroup : IDisposable
    {
        public EntityGroup()
        {
            EntityGroupFormList = new Dictionary<EntityKeyInfo, List<IPrintForm>>();
        }

        public string CurEntitySequenceLetterType { get; set; }

        public int CurFormNumber { get; set; }

        public Dictionary<EntityKeyInfo, List<IPrintForm>> EntityGroupFormList { get; set; }

        public void Dispose()
        {
            if (EntityGroupFormList != null)
            {
                EntityGroupFormList.Clear();
            }
        }
    }

    /// <summary>The entity and sheet forms attach to; equal when both are equal.</summary>
    public class EntityKeyInfo : IEquatable<EntityKeyInfo>
    {
        public uint Entity { get; set; }

        public ushort Sheet { get; set; }

        public bool Equals(EntityKeyInfo other)
        {
            return other != null && Entity == other.Entity && Sheet == other.Sheet;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityKeyInfo);
        }

        public override int GetHashCode()
        {
            return (int)Entity ^ (Sheet << 16);
        }
    }
}
