using System.Collections.Generic;

namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// The forms a custom print set holds for one copy type, top-level forms with their child forms.
    /// </summary>
    public class PrintSetCopyTypeForms
    {
        public PrintSetCopyTypeForms()
        {
            PrintsetFormDetails = new List<PrintSetForm>();
        }

        public List<PrintSetForm> PrintsetFormDetails { get; private set; }
    }
}
