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
            this.amendedReturnNumbers = amendedReturnNumbers;
        }
    }
}
