// Stand-in for the product infrastructure's CodeAnnotation attribute: records why, when and by whom code was changed.
using System;

namespace MELRILIX.Infrastructure.Annotations
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class CodeAnnotationAttribute : Attribute
    {
        public uint[] amendedReturnNumbers;

        public CodeAnnotationAttribute(string description, string date, string author, params uint[] amendedReturnNumbers)
        {
            Description = description;
            Date = date;
            Author = author;
            this.amendedReturnNumbers = amendedReturnNumbers;
        }

        public string Description { get; private set; }

        public string Date { get; private set; }

        public string Author { get; private set; }
    }
}
