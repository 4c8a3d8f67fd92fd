/*
 * Decides whether printed output should also be published to Engagement or Document, and marks
 * each item's print settings with the matching publish flags. A destination passes only if all of
 * these hold: the user option in AppStateManager.Instance.TaxUsersOptions is on, the output format
 * qualifies (PDF only for Engagement; PDF or TIFF for Document and Portal), the product is
 * installed, and for Document the user is licensed. When all of these hold, PromptForPublishing
 * asks the user, unless prompting is turned off. The Update methods read a PublishOption stored in
 * workItem.State under "SendFileToPublisher", so one must be stored there before they run.
 * Per-item settings are cached in workItem.State under FileUtils.GetPrintSettingsCacheKey, and
 * "Entire Return" holds four separately checked copies.
 */
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Infrastructure.Annotations;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.UI.Shared;
using Melrilix.ProSystemFx.Security;
using Melrilix.ProSystemFx.Security.Authorization.License;
using Microsoft.Practices.CompositeUI;

namespace MELRILIX.Print.Printing.Classes
{
    public class PublishValidation
    {
        /// <summary>
        /// Works from the selected items' cached settings. The object initializer evaluates in
        /// order, so the Engagement check and any prompt it shows run before the Document check.
        /// IsPublishToPortal is not set here and keeps its default.
        /// </summary>
        public static PublishOption Validate(PrintItem printObjectRootItem, WorkItem workItem)
        {
            var publishOption = new PublishOption()
                                    {
                                        IsPublishToEngagement = EngPublishIsValid(printObjectRootItem, workItem),
                                        IsPublishToDocument = DocPublishIsValid(printObjectRootItem, workItem)
                                    };

            return publishOption;
        }

        /// <summary>
        /// Works from a single settings object. Passing publishToEngagement as false skips the
        /// Engagement check entirely, so no Engagement prompt appears and IsPublishToEngagement
        /// keeps its default. The Document check always runs, and IsPublishToPortal is not set.
        /// </summary>
        public static PublishOption Validate(PrintObjectSettings printObjectSetting, bool publishToEngagement = true)
        {
            var publishOption = new PublishOption();
            if (publishToEngagement)
            {
                publishOption.IsPublishToEngagement = EngPublishIsValid(printObjectSetting);
            }
            publishOption.IsPublishToDocument = DocPublishIsValid(printObjectSetting);

            return publishOption;
        }

        /// <summary>
        /// All four conditions must be true before the user is prompted. The &amp;&amp; chain
        /// short-circuits, so the install check and the prompt only happen once the option, license
        /// and format checks pass.
        /// </summary>
        private static bool DocPublishIsValid(PrintObjectSettings printObjectSetting)
        {
            bool doSendToDoc = false;
            bool systemOptionDoc = false;
            // A null TaxUsersOptions, or an unset nullable flag through GetValueOrDefault, counts
            // as the option being off, so the method returns false without prompting.
            if (AppStateManager.Instance.TaxUsersOptions != null)
            {
                systemOptionDoc = AppStateManager.Instance.TaxUsersOptions.IsSndRtnFlsToPfxDoc.GetValueOrDefault();
            }

            // The license is queried before the combined check, so the call happens even when the
            // Document option is off.
            bool isUserLicensed = PfxUserAccessor.CurrentUser.PfxPrincipal.IsUserLicensed(WorkProduct.Prosystem_Document);
            if (systemOptionDoc && isUserLicensed && IsTheDestinationPDForXPSorTIFF(printObjectSetting) && PublishHelper.IsDocumentInstalled())
            {
                doSendToDoc = PromptForPublishing("Do you want to send file(s) to Document?");
            }

            return doSendToDoc;
        }

        /// <summary>
        /// Engagement accepts only PDF destinations ("PDF" or "Printer and PDF"), and unlike
        /// Document it has no license check.
        /// </summary>
        private static bool EngPublishIsValid(PrintObjectSettings printObjectSetting)
        {
            bool doSendToEng = false;
            bool systemOptionEng = false;
            if (AppStateManager.Instance.TaxUsersOptions != null)
            {
                systemOptionEng = AppStateManager.Instance.TaxUsersOptions.IsSndRtnFlsToPfxEngmt.GetValueOrDefault();
            }
            if (systemOptionEng && IsTheDestinationPDF(printObjectSetting) && PublishHelper.IsEngagementInstalled())
            {
                doSendToEng = PromptForPublishing("Do you want to send file(s) to Engagement?");
            }

            return doSendToEng;
        }

        /// <summary>
        /// Returns true either when prompting is turned off or when the user answers Yes. With
        /// prompting on and a No answer, canPublish stays false and the result is false. With
        /// prompting off, canPublish is never set, but !promptUser makes the result true, so
        /// publishing goes ahead silently.
        /// </summary>
        private static bool PromptForPublishing(string publishPrompt)
        {
            bool canPublish = false;
            bool returnResult = false;

            var promptUser = PublishHelper.IsPromptUserForPublishing();

            if (promptUser)
            {
                canPublish = PromptUserForPublish(publishPrompt);
            }
            if (canPublish || !promptUser)
            {
                returnResult = true;
            }

            return returnResult;
        }

        /// <summary>
        /// Same gating as the settings overload, except the format test asks whether at least one
        /// selected child item produces a PDF.
        /// </summary>
        private static bool EngPublishIsValid(PrintItem printObjectRootItem, WorkItem workItem)
        {
            bool doSendToEng = false;
            bool systemOptionEng = false;
            if (AppStateManager.Instance.TaxUsersOptions != null)
            {
                systemOptionEng = AppStateManager.Instance.TaxUsersOptions.IsSndRtnFlsToPfxEngmt.GetValueOrDefault();
            }
            if (systemOptionEng && FileExistsToPublishToEng(printObjectRootItem, workItem) && PublishHelper.IsEngagementInstalled())
            {
                doSendToEng = PromptForPublishing("Do you want to send file(s) to Engagement?");
            }

            return doSendToEng;
        }

        /// <summary>
        /// Missing user or principal counts as unlicensed, so the method returns false and no
        /// prompt is shown. The license check comes first in the condition, which means the
        /// existence scan and install check are skipped for unlicensed users.
        /// </summary>
        [CodeAnnotation("Adding a check for Document licensing so user isn't prompted for a product they can't use.", "08/04/2015", "Jordan Reed", 119018U)]
        private static bool DocPublishIsValid(PrintItem printObjectRootItem, WorkItem workItem)
        {
            bool doSendToDoc = false;
            bool systemOptionDoc = false;
            bool isUserLicensed = false;

            if (AppStateManager.Instance.TaxUsersOptions != null)
            {
                systemOptionDoc = AppStateManager.Instance.TaxUsersOptions.IsSndRtnFlsToPfxDoc.GetValueOrDefault();
            }

            // Guards both levels of the chain because either CurrentUser or PfxPrincipal may be
            // null here.
            if (PfxUserAccessor.CurrentUser != null && PfxUserAccessor.CurrentUser.PfxPrincipal != null)
            {
                isUserLicensed = PfxUserAccessor.CurrentUser.PfxPrincipal.IsUserLicensed(WorkProduct.Prosystem_Document);
            }
            
            if (isUserLicensed && systemOptionDoc && FileExistsForPublishToDoc(printObjectRootItem, workItem) && PublishHelper.IsDocumentInstalled())
            {
                doSendToDoc = PromptForPublishing("Do you want to send file(s) to Document?");
            }

            return doSendToDoc;
        }

        /// <summary>
        /// Shows a Yes/No box titled "Tax". Any result other than Yes counts as declining.
        /// </summary>
        private static bool PromptUserForPublish(string MessageToUser)
        {
            var userSelection = PFXMessageBox.Show(PFXMessageBoxType.YesNo, "Tax", MessageToUser, false);
            return userSelection == PFXMessageBoxResult.Yes;
        }

        /// <summary>
        /// Document and Portal share the PDF-or-TIFF rule, while Engagement (below) uses the
        /// PDF-only scan.
        /// </summary>
        private static bool FileExistsForPublishToDoc(PrintItem printObjectRootItem, WorkItem workItem)
        {
            return AtleastOnePDForXPSorTIFFExistsForPublish(printObjectRootItem, workItem);
        }

        private static bool FileExistsForPublishToPortal(PrintItem printObjectRootItem, WorkItem workItem)
        {
            return AtleastOnePDForXPSorTIFFExistsForPublish(printObjectRootItem, workItem);
        }

        private static bool FileExistsToPublishToEng(PrintItem printObjectRootItem, WorkItem workItem)
        {
            return AtleastOnePDFExistsForPublish(printObjectRootItem, workItem);
        }

        /// <summary>
        /// Scans only the direct children of the root item and returns true at the first qualifying
        /// one. A null root or workItem, or an empty child list, gives false.
        /// </summary>
        private static bool AtleastOnePDFExistsForPublish(PrintItem printObjectRootItem, WorkItem workItem)
        {
            if (printObjectRootItem != null)
            {
                foreach (PrintItem item in printObjectRootItem.PrintItems)
                {
                    // Any check state other than UnChecked counts as selected. The workItem/State
                    // null test is repeated per item, so a null State skips every item and the
                    // result is false.
                    if (item.IsSelected != CHKState.UnChecked && workItem != null && workItem.State != null)
                    {
                        // "Entire Return" stores an EntireReturnPrintSettings with four copy
                        // types. Any single copy that is non-null, selected and PDF-bound is
                        // enough; for example, only the ClientCopy selected with "Printer and PDF"
                        // gives true.
                        if (item.Name == "Entire Return")
                        {
                            // The as-cast yields null for a missing or differently typed entry,
                            // and such an item is simply skipped.
                            var entireReturnPrintSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)] as EntireReturnPrintSettings;
                            if (entireReturnPrintSettings != null)
                            {
                                if ((entireReturnPrintSettings.AccountantCopy != null && entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.AccountantCopy))
                                    || (entireReturnPrintSettings.GovernmentCopy != null && entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.GovernmentCopy))
                                    || (entireReturnPrintSettings.ClientCopy != null && entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.ClientCopy))
                                    || (entireReturnPrintSettings.K1Copy != null && entireReturnPrintSettings.K1Copy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.K1Copy)))
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // The direct cast and the .PrintObjectSettings access require every
                            // other selected item to have a PrintSettings cached under its key.
                            var printSettings = (PrintSettings)workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)];
                            if (IsTheDestinationPDF(printSettings.PrintObjectSettings))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as AtleastOnePDFExistsForPublish but with the PDF-or-TIFF destination test.
        /// The literal key "Entire Return" equals item.Name in this branch.
        /// </summary>
        private static bool AtleastOnePDForXPSorTIFFExistsForPublish(PrintItem printObjectRootItem, WorkItem workItem)
        {
            if (printObjectRootItem != null)
            {
                foreach (PrintItem item in printObjectRootItem.PrintItems)
                {
                    if (item.IsSelected != CHKState.UnChecked && workItem != null && workItem.State != null)
                    {
                        if (item.Name == "Entire Return")
                        {
                            // Copies that are null or not selected are ignored rather than failing
                            // the whole item.
                            var entireReturnPrintSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey("Entire Return", workItem)] as EntireReturnPrintSettings;
                            if (entireReturnPrintSettings != null)
                            {
                                if ((entireReturnPrintSettings.AccountantCopy != null && entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.AccountantCopy))
                                    || (entireReturnPrintSettings.GovernmentCopy != null && entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.GovernmentCopy))
                                    || (entireReturnPrintSettings.ClientCopy != null && entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.ClientCopy))
                                    || (entireReturnPrintSettings.K1Copy != null && entireReturnPrintSettings.K1Copy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.K1Copy)))
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // As in the PDF scan, each selected non-"Entire Return" item must have
                            // a PrintSettings entry cached.
                            var printSettings = (PrintSettings)workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)];
                            if (IsTheDestinationPDForXPSorTIFF(printSettings.PrintObjectSettings))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive: "PDF" and "Printer and PDF" are true, while
        /// "pdf", "Printer" or "TIFF" are false.
        /// </summary>
        public static bool IsTheDestinationPDF(PrintObjectSettings printObjectSettings)
        {
            if (printObjectSettings.PrintDestination != "PDF" && printObjectSettings.PrintDestination != "Printer and PDF")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extends the PDF test with "TIFF" and "Printer and TIFF", using the same exact string
        /// match.
        /// </summary>
        public static bool IsTheDestinationPDForXPSorTIFF(PrintObjectSettings printObjectSettings)
        {
            if (printObjectSettings.PrintDestination != "PDF" && printObjectSettings.PrintDestination != "Printer and PDF"
                && printObjectSettings.PrintDestination != "TIFF" && printObjectSettings.PrintDestination != "Printer and TIFF")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets PublishPdfToEngagement on each selected item's cached settings. The flag becomes
        /// true only when the copy or item is selected, targets PDF, and the stored option allows
        /// Engagement; otherwise it is reset to false, which clears earlier true values. Unselected
        /// items are left as they are.
        /// </summary>
        public static void UpdatePrintSettingsForEngagement(PrintItem printObjectRootItem, WorkItem workItem)
        {
            if (printObjectRootItem != null)
            {
                // If no PublishOption is stored under "SendFileToPublisher", publishOption is null
                // and the per-item condition fails, so nothing is changed. workItem itself must be
                // non-null.
                var publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
                foreach (PrintItem item in printObjectRootItem.PrintItems)
                {
                    if (item.IsSelected != CHKState.UnChecked && publishOption != null)
                    {
                        if (item.Name == "Entire Return")
                        {
                            var entireReturnPrintSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey("Entire Return", workItem)] as EntireReturnPrintSettings;
                            // The cached entry may be missing, but once it exists all four copies
                            // must be non-null, since each one is dereferenced here without a
                            // check.
                            if (entireReturnPrintSettings != null)
                            {
                                if (entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.AccountantCopy) && publishOption.IsPublishToEngagement)
                                {
                                    entireReturnPrintSettings.AccountantCopy.PublishPdfToEngagement = true;
                                }
                                else
                                {
                                    entireReturnPrintSettings.AccountantCopy.PublishPdfToEngagement = false;
                                }

                                if (entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.GovernmentCopy) && publishOption.IsPublishToEngagement)
                                {
                                    entireReturnPrintSettings.GovernmentCopy.PublishPdfToEngagement = true;
                                }
                                else
                                {
                                    entireReturnPrintSettings.GovernmentCopy.PublishPdfToEngagement = false;
                                }

                                if (entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.ClientCopy) && publishOption.IsPublishToEngagement)
                                {
                                    entireReturnPrintSettings.ClientCopy.PublishPdfToEngagement = true;
                                }
                                else
                                {
                                    entireReturnPrintSettings.ClientCopy.PublishPdfToEngagement = false;
                                }

                                if (entireReturnPrintSettings.K1Copy.IsCopyTypeSelected && IsTheDestinationPDF(entireReturnPrintSettings.K1Copy) && publishOption.IsPublishToEngagement)
                                {
                                    entireReturnPrintSettings.K1Copy.PublishPdfToEngagement = true;
                                }
                                else
                                {
                                    entireReturnPrintSettings.K1Copy.PublishPdfToEngagement = false;
                                }
                            }
                        }
                        else
                        {
                            // A missing or differently typed entry gives null and that item is
                            // left unchanged.
                            var printSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)] as PrintSettings;
                            if (printSettings != null)
                            {
                                if (IsTheDestinationPDF(printSettings.PrintObjectSettings) && publishOption.IsPublishToEngagement)
                                {
                                    printSettings.PrintObjectSettings.PublishPdfToEngagement = true;
                                }
                                else
                                {
                                    printSettings.PrintObjectSettings.PublishPdfToEngagement = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only ever sets flags to true; passing false leaves the existing values. Nothing happens
        /// unless the destination is PDF or TIFF; for example, "TIFF" with IsDocument true and
        /// IsPortal false sets only PublishToDocument.
        /// </summary>
        public static void UpdateOrganizerPrintSettingsForDocumentORPortal(PrintObjectSettings printObjectSettings, bool IsDocument, bool IsPortal)
        {            
            if (IsTheDestinationPDForXPSorTIFF(printObjectSettings))
            {
                if (IsDocument)
                {
                    printObjectSettings.PublishToDocument = true;
                }

                if (IsPortal)
                {
                    printObjectSettings.PublishToPortal = true;
                }                
            }
        }        

        /// <summary>
        /// Sets PublishPdfToEngagement only when the destination is PDF and IsEngagement is true,
        /// and never clears it.
        /// </summary>
        public static void UpdateOrganizerPrintSettingsForEngagement(PrintObjectSettings printObjectSettings, bool IsEngagement)
        {
            if (IsTheDestinationPDF(printObjectSettings) && IsEngagement)
            {
                printObjectSettings.PublishPdfToEngagement = true;
            }
        }

        /// <summary>
        /// Applies the stored option to one settings object. Each flag is only raised to true,
        /// never reset, and a missing option leaves everything unchanged. Engagement still needs a
        /// PDF destination, while Portal and Document accept PDF or TIFF.
        /// </summary>
        public static void UpdateOrganizerPrintSettingsForPublishing(PrintObjectSettings printObjectSettings, WorkItem workItem)
        {
            var publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
            if (publishOption != null)
            {
                if (IsTheDestinationPDF(printObjectSettings) && publishOption.IsPublishToEngagement)
                {
                    printObjectSettings.PublishPdfToEngagement = true;
                }
                if (IsTheDestinationPDForXPSorTIFF(printObjectSettings) && publishOption.IsPublishToPortal)
                {
                    printObjectSettings.PublishToPortal = true;
                }
                if (IsTheDestinationPDForXPSorTIFF(printObjectSettings) && publishOption.IsPublishToDocument)
                {
                    printObjectSettings.PublishToDocument = true;
                }                
            }
        }

        /// <summary>
        /// Same pattern as the Engagement update but for PublishToDocument with the PDF-or-TIFF
        /// rule. Each selected copy or item is set true or reset to false.
        /// </summary>
        public static void UpdatePrintSettingsForDocument(PrintItem printObjectRootItem, WorkItem workItem)
        {
            if (printObjectRootItem != null)
            {
                // Unlike the Engagement update, the option and the cached settings are used
                // without null checks. A PublishOption must therefore be stored, and every
                // selected item must have its settings cached, before this runs.
                var publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
                foreach (PrintItem item in printObjectRootItem.PrintItems)
                {
                    if (item.IsSelected != CHKState.UnChecked)
                    {
                        if (item.Name == "Entire Return")
                        {
                            var entireReturnPrintSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey("Entire Return", workItem)] as EntireReturnPrintSettings;
                            if (entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.AccountantCopy) && publishOption.IsPublishToDocument)
                            {
                                entireReturnPrintSettings.AccountantCopy.PublishToDocument = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.AccountantCopy.PublishToDocument = false;
                            }

                            if (entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.GovernmentCopy) && publishOption.IsPublishToDocument)
                            {
                                entireReturnPrintSettings.GovernmentCopy.PublishToDocument = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.GovernmentCopy.PublishToDocument = false;
                            }

                            if (entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.ClientCopy) && publishOption.IsPublishToDocument)
                            {
                                entireReturnPrintSettings.ClientCopy.PublishToDocument = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.ClientCopy.PublishToDocument = false;
                            }

                            if (entireReturnPrintSettings.K1Copy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.K1Copy) && publishOption.IsPublishToDocument)
                            {
                                entireReturnPrintSettings.K1Copy.PublishToDocument = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.K1Copy.PublishToDocument = false;
                            }
                        }
                        else
                        {
                            var printSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)] as PrintSettings;
                            if (IsTheDestinationPDForXPSorTIFF(printSettings.PrintObjectSettings) && publishOption.IsPublishToDocument)
                            {
                                printSettings.PrintObjectSettings.PublishToDocument = true;
                            }
                            else
                            {
                                printSettings.PrintObjectSettings.PublishToDocument = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the Document update for PublishToPortal. IsPublishToPortal is not set by either
        /// Validate overload above, so its value comes from whatever PublishOption is stored in
        /// workItem.State.
        /// </summary>
        public static void UpdatePrintSettingsForPortal(PrintItem printObjectRootItem, WorkItem workItem)
        {
            if (printObjectRootItem != null)
            {
                // The stored option is dereferenced for every selected item, so it must be present
                // before this runs.
                var publishOption = workItem.State["SendFileToPublisher"] as PublishOption;
                foreach (PrintItem item in printObjectRootItem.PrintItems)
                {
                    if (item.IsSelected != CHKState.UnChecked)
                    {
                        if (item.Name == "Entire Return")
                        {
                            var entireReturnPrintSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey("Entire Return", workItem)] as EntireReturnPrintSettings;
                            if (entireReturnPrintSettings.AccountantCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.AccountantCopy) && publishOption.IsPublishToPortal)
                            {
                                entireReturnPrintSettings.AccountantCopy.PublishToPortal = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.AccountantCopy.PublishToPortal = false;
                            }

                            if (entireReturnPrintSettings.GovernmentCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.GovernmentCopy) && publishOption.IsPublishToPortal)
                            {
                                entireReturnPrintSettings.GovernmentCopy.PublishToPortal = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.GovernmentCopy.PublishToPortal = false;
                            }

                            if (entireReturnPrintSettings.ClientCopy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.ClientCopy) && publishOption.IsPublishToPortal)
                            {
                                entireReturnPrintSettings.ClientCopy.PublishToPortal = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.ClientCopy.PublishToPortal = false;
                            }

                            if (entireReturnPrintSettings.K1Copy.IsCopyTypeSelected && IsTheDestinationPDForXPSorTIFF(entireReturnPrintSettings.K1Copy) && publishOption.IsPublishToPortal)
                            {
                                entireReturnPrintSettings.K1Copy.PublishToPortal = true;
                            }
                            else
                            {
                                entireReturnPrintSettings.K1Copy.PublishToPortal = false;
                            }
                        }
                        else
                        {
                            var printSettings = workItem.State[FileUtils.GetPrintSettingsCacheKey(item.Name, workItem)] as PrintSettings;
                            if (IsTheDestinationPDForXPSorTIFF(printSettings.PrintObjectSettings) && publishOption.IsPublishToPortal)
                            {
                                printSettings.PrintObjectSettings.PublishToPortal = true;
                            }
                            else
                            {
                                printSettings.PrintObjectSettings.PublishToPortal = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
