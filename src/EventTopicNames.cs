/*
 * Holds the topic strings that print components use to publish and subscribe to events, extending
 * the framework's base topic name class so that callers can reach both the inherited topics and
 * these through one type. Publishers and subscribers match on each string value, not on the
 * constant's name, so changing a value disconnects every party that still uses the old one.
 */
using MELRILIX.CommonUIFramework.Controls;
namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Extension class for event topic names.
    /// </summary>
    public class EventTopicNames : MELRILIX.CommonUIFramework.Infrastructure.Interface.Constants.EventTopicNames
    {
        /// <summary>
        /// The new modifier hides the inherited constant of the same name, so code that reads
        /// EventTopicNames.PrintReturn through this class gets this value, while code that names
        /// the base class directly gets the base value.
        /// </summary>
        public new const string PrintReturn = "topic://PrintReturn";

        public const string PreviewReturn = "topic://PrintPreview";

        public const string PrintThisFormPage = "topic://PrintThisFormPage";

        public const string EnablePrintOptions = "topic://EnablePrintOptions";

        public const string ShowReturnPanel = "topic://ShowReturnPanel";

        /// <summary>
        /// The stored string puts PageForm in a different order than the constant's name, so only
        /// references through this constant reach the same subscribers.
        /// </summary>
        public const string EnablePrintThisFormPage = "topic://EnablePrintThisPageForm";

        public const string PrintThisFormPageReqForPrepare = "topic://PrintThisFormPageReqForPrepare";

        public const string PrepareCompleted = "topic://PrepareCompleted";

        public const string CapturePrintSettings = "topic://CapturePrintSettings";

        public const string PrepareCancelled = "topic://PrepareCancelled";

        public const string ESignPkgCancelled = "topic://ESignPkgCancelled";

        public const string ReloadPrintSets = "topic://ReloadPrintSets";

        public const string OrganizerPrepareCompleted = "topic://OrganizerPrepareCompleted";

        public const string PrepareFailed = "topic://PrepareFailed";

        public const string PrintHomeInitialize = "topic://InitializePrintHome";

        public const string PreviewPrintObjects = "topic://PreviewPrintObjects";

        public const string PrintablePreviewSettings = "topic://PrintablePreviewSettings";
        public const string PreviewThisFormPage = "topic://PreviewThisFormPage";

        public const string PreviewSelectivePages = "topic://PreviewSelectivePages";

        public const string EnableSeparateFile = "topic://EnableSeparateFile";

        public const string K1SeparateFile = "topic://K1SeparateFile";

        public const string FSCSeparateFile = "topic://FSCSeparateFile";

        /// <summary>
        /// topic to be released when selected return is calculated. (sent in result to calc)
        /// </summary>
        public const string OnReturnCalced = "topic://ReturnCalced";
        /// <summary>
        /// topic to be released when selected return is closed. (sent by xout)
        /// </summary>
        public const string OnReturnClosed = "topic://ReturnClosed";
        /// <summary>
        /// topic to be released when X-Out happens from IE.
        /// </summary>
        public const string OnXout = "topic://Xout";

        public const string TAX_QAT_QUICK_PRINT_CLICKED = "topic://QuickPrint";

        public const string PrintEngagementInitialize = "topic://InitializePrintEngagement";

        public const string PrintObjectTreeItemChecked = "topic://PrintObjectTreeItemChecked";

        public const string PrintObjectTreeItemUnChecked = "topic://PrintObjectTreeItemUnChecked";

        public const string PrintDocumentInitialize = "topic://InitializePrintDocument";

        public const string PrintPortalInitialize = "topic://InitializePrintPortal";

        /// <summary>
        /// The constant's name is used as it stands, while its value reads UpdatePrintCommands.
        /// </summary>
        public const string UpdatePrintCoommands = "topic://UpdatePrintCommands";

        public const string HandlePrintEntireReturnRequest = "topic://HandlePrintEntireReturnRequest";

        public const string PrintObjectTreeFederalEstimateUnChecked = "topic://PrintObjectTreeFederalEstimateUnChecked";

        public const string PrintObjectTreeFSCLetterUnChecked = "topic://PrintObjectTreeFSCLetterUnChecked";

        public const string PrintObjectTreeFSCAttachmentUnChecked = "topic://PrintObjectTreeFSCAttachmentUnChecked";

        public const string PrepareESignPkg = "topic://PrepareESignPkg";

        public const string CreateESignPkgCompleted = "topic://CreateESignPkgCompleted";

        public const string PasswordProtectChanged = "topic://PasswordProtectChanged";

    }
}
