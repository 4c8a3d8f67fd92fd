/*
 * Collation controller contract. Each method takes an update flag and returns the print forms for
 * one copy kind. CollateFedStateCity also takes a government-copy flag and root forms.
 * Implementers must also provide Dispose.
 */
using MELRILIX.Print.Entities;
using System;
using System.Collections.Generic;

namespace MELRILIX.Print.Printing.Classes
{
    public interface IFormStatementCollationController: IDisposable
    {
        List<IPrintForm> CollateAccountantCopy(bool updateRequire);
        List<IPrintForm> CollateGovernmentCopy(bool updateRequire);
        List<IPrintForm> CollateClientCopy(bool updateRequire);
        List<IPrintForm> CollateK1Copy(bool updateRequire);
        List<IPrintForm> CollateK1Package(bool updateRequire);
        List<IPrintForm> CollateFedStateCity(bool updateRequire, bool applyGovtCopy, List<IPrintForm> lstFSCRootPForm);
        List<IPrintForm> CollatePrepareCopy(bool updateRequire);
    }
}
