using System;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.CMIntegration
{
    /// <summary>
    /// Has the correspondence print service generate a return's letters of the requested letter
    /// types: the request gets the return's identity (GUID, tax year, tax system number) and its
    /// options before it is sent.
    /// </summary>
    public class CMHandler
    {
        public PrintMetadata[] GenerateCorrespondenceLetters(IReturn taxReturn, ReturnInfo returnInfo)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            returnInfo.ReturnIdentifier = new Guid(taxReturn.ReturnGUID);
            returnInfo.CallerType = CallerType.Mod_Form;
            returnInfo.TaxYear = taxSystem.Year;
            returnInfo.TaxSystem = CorrespondenceHelper.GetTaxSystemNumber(taxSystem.ShortCode);
            returnInfo.UseAspose = Util.UseAspose();
            returnInfo.IsInternalMenuEnabled = taxReturn.SysVars._isInternalMode;
            using (CorrespondencePrintServiceClient client = new CorrespondencePrintServiceClient())
            {
                return client.GenerateCorrespondenceLetters(returnInfo);
            }
        }
    }
}
