using System.Collections.Generic;

namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// A form of a custom print set with the property it is set to; the forms attached to it are its
    /// child forms.
    /// </summary>
    public class PrintSetForm
    {
        public PrintSetForm()
        {
            ChildForms = new List<PrintSetForm>();
        }

        public string FormDescription { get; set; }

        public PrintSetFormProperty FormProperty { get; set; }

        public List<PrintSetForm> ChildForms { get; private set; }
    }
}
