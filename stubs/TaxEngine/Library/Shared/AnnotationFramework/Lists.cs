// Stands in for the product's tax engine: annotation lists (a caption and records with current and prior amounts).
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Shared.AnnotationFramework
{
    public interface IListTemplate
    {
        string Caption { get; }

        IEnumerable<IListRecord> List { get; }
    }

    public interface IListRecord
    {
        string Description { get; }

        /// <summary>Prior-year amount; null when none was entered.</summary>
        double? Prior { get; }

        /// <summary>Current amount; null when none was entered.</summary>
        double? GetAmount();
    }

    public class ListTemplate : IListTemplate
    {
        public ListTemplate()
        {
            Records = new List<IListRecord>();
        }

        public string Caption { get; set; }

        public List<IListRecord> Records { get; private set; }

        public IEnumerable<IListRecord> List
        {
            get { return Records; }
        }
    }

    public class ListRecord : IListRecord
    {
        private readonly double? _amount;

        public ListRecord(string description, double? amount, double? prior)
        {
            Description = description;
            _amount = amount;
            Prior = prior;
        }

        public string Description { get; private set; }

        public double? Prior { get; private set; }

        public double? GetAmount()
        {
            return _amount;
        }
    }
}
