using System.Collections.Generic;
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.PrintTaxIntegration
{
    /// <summary>
    /// Reads the print form ("Forte") records of a return's tax system from the print offset data:
    /// the forms of one kind (e.g. "I", the data-entry forms) in one unit, and copies a record onto
    /// a print form.
    /// </summary>
    public class ForteHelper
    {
        private readonly IReturn m_taxReturn;
        private readonly string m_formType;
        private readonly string m_unitCode;

        public ForteHelper(IReturn taxReturn, string formType, string unitCode)
        {
            m_taxReturn = taxReturn;
            m_formType = formType;
            m_unitCode = unitCode;
        }

        /// <summary>The records of the helper's form kind and unit, in data-file order.</summary>
        public List<ForteRecordDTO> GetForteRecordsDTO()
        {
            ITaxSystemInfo taxSystemInfo = m_taxReturn.ReturnInfo.TaxSystemInfo;
            using (DBComponent component = new DBComponent())
            {
                return component.GetForteRecords(taxSystemInfo.Year, taxSystemInfo.Country, taxSystemInfo.ShortCode, m_formType, m_unitCode);
            }
        }

        /// <summary>Gives the print form the record's form name, menu names and unit.</summary>
        public static void AssignDataRowDTOValuesToPrintForm(PrintForm printForm, ForteRecordDTO record)
        {
            printForm.Name = record.OutputFormName;
            printForm.MenuName = record.MenuName;
            printForm.LongMenuName = record.LongMenuName;
            printForm.UnitCode = record.UnitCode;
        }
    }
}
