using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Entities
{
    /// <summary>Picks forms for print options that move forms between copy types.</summary>
    public static class PrintOptionHelper
    {
        /// <summary>The federal attachment forms among the government copy's forms, in their order.</summary>
        public static List<IPrintForm> GetFederalAttachmentGovernemntForms(IReturn taxReturn, List<IPrintForm> governmentForms)
        {
            if (governmentForms == null)
            {
                return new List<IPrintForm>();
            }

            return governmentForms.Where(form => form is PrintForm && ((PrintForm)form).IsFedAttachmentForm).ToList();
        }
    }
}
