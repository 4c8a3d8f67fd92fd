/*
 * WordEditorBase has only a public parameterless constructor with an empty body.
 */
using Aspose.Words;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.BusinessObjects;
using MELRILIX.Tax.Library.Shared;
using SaveOptions = Aspose.Words.Saving.SaveOptions;

namespace MELRILIX.Print.Printing.Classes
{
    class WordEditorBase
    {
        public WordEditorBase()
        {

        }
    }
}
