using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Print.ShellServices;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Win32;
using MELRILIX.Print.ExceptionHandle;
using System.Configuration;
using MELRILIX.Print.CMIntegration;

namespace MELRILIX.Print.Printing.Classes
{
    public partial class PublishHelper
    {
        #region Helper methods Engagement Binder

        /// <summary>
        /// Machine architecture as classified by GetOSSystemType.
        /// </summary>
        public enum OperatingSystemType
        {
            OS32Bit,
            OS64Bit,
            OSUnknown,
        }
        /// <summary>
        /// Method for saving the Engagement binder map into return. Serializes the given Map Object and
        /// writes the stream into the Return Storage.
        /// </summary>
        /// <param name="engagementBinderMap">Object contains the map of enagement binder guids for each file.</param>
        /// <param name="taxReturn">Return to write the map into</param>
        public static void SaveEngagementBinderMap(EngagementBinderMap engagementBinderMap, Tax.Library.Shared.IReturn taxReturn)
        {
            // Quietly does nothing when the map or return is missing, leaving any stored map
            // unchanged.
            if (null == engagementBinderMap || null == taxReturn || null == taxReturn.ReturnFile)
                return;
            // Serialize the Map to a memory stream.
            MemoryStream streamToSave = (MemoryStream)StreamHelper.ConvertObjectToStream(engagementBinderMap);
            if (null == streamToSave)
                return;
            // Overwrites the stream stored at this path inside the return file.
            Tax.Library.Shared.PrintRuntimeListener.WriteStream(taxReturn.ReturnFile, streamToSave,
                "/RETURN/ENGAGEMENTBINDERS");
        }

        /// <summary>
        /// Reads out the Engagement binder Id from the Return storage and deserializes it into an object.
        /// </summary>
        /// <param name="taxReturn">Return to read the map from.</param>
        /// <returns>EngagementBinderMap blank if the stream is null.</returns>
        public static EngagementBinderMap GetEngagementBinderMap(Tax.Library.Shared.IReturn taxReturn)
        {
            // Every failure path returns an empty map rather than null, so callers can add to it
            // directly.
            EngagementBinderMap returnMap = new EngagementBinderMap();
            if (null == taxReturn || null == taxReturn.ReturnFile)
                return returnMap;
            // Read the Stream from the Return.
            Stream binderStream = Tax.Library.Shared.PrintRuntimeListener.ReadStream(taxReturn.ReturnFile,
                "/RETURN/ENGAGEMENTBINDERS");
            if (null == binderStream)
                return returnMap;
            // De Serialize the Object.
            EngagementBinderMap mapReturned = StreamHelper.ConvertStreamToObject<EngagementBinderMap>(binderStream);

            if (null == mapReturned)
                return returnMap;
            returnMap = mapReturned;

            return returnMap;
        }

        #endregion
        #region Helper Methods for Checking Engagement Installation

        /// <summary>
        /// To verify Registry SubKey present or not etc, hence in case of null marker it to false
        /// and doesn't break the code execution. 
        /// </summary>
        /// <param name="rootKey">Root key for the given registry path.</param>
        /// <param name="subRegistryPath">registry path to be verified and mark boolean according to verifivaation of presence or absence</param>
        /// <returns></returns>
        private static Boolean CheckAndGetRegistrySubKeyValue(RegistryKey rootKey
            , String subRegistryPath, out String value)
        {
            Boolean keyExistsStatus = false;
            value = null;

            // OpenSubKey returns null for a missing path; the opened key is disposed immediately
            // because only its existence matters.
            using (RegistryKey subKey = rootKey.OpenSubKey(subRegistryPath))
            {
                //If subKey present then value will not null else null.
                if (subKey == null)
                {
                    keyExistsStatus = false;
                }
                else
                {
                    keyExistsStatus = true;
                }
            }
            return keyExistsStatus;
        }

        /// <summary>
        /// Test if MELRILIX ProSystemfxEngagement is Installed via Checking the registry entry being present
        /// true -> present, false -> absent.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static bool IsEngagementInstalled()
        {
            bool installStatus = false;
            try
            {
                // A config entry that is present but empty prevents the default from applying, and
                // the check is then skipped with a false result.
                string subRegistryKey = ConfigurationManager.AppSettings[ConstantData.ENGAGEMENT_APP_CONFIG_KEY];
                //if there is no refgistry key specified it will take default ENGAGEMENT_INSTALL_REGISTRY_KEY;
                if (subRegistryKey == null)
                {
                    subRegistryKey = ConstantData.ENGAGEMENT_INSTALL_REGISTRY_KEY;
                }
                // RNP sub key path is from config else it is defualt
                if (!string.IsNullOrEmpty(subRegistryKey))
                {
                    //Verifying for key with true as return rv
                    string value;
                    // The Engagement check looks under HKEY_CURRENT_USER, whereas the Document
                    // check uses HKEY_LOCAL_MACHINE.
                    installStatus = CheckAndGetRegistrySubKeyValue(Registry.CurrentUser
                                            , subRegistryKey, out value);
                }
                return installStatus;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determine if user should be prompted during the Publishing Mode.
        /// </summary>
        /// <returns></returns>
        public static bool IsPromptUserForPublishing()
        {

            // Only the PromptEveryTime option counts; every other send-files option means no
            // prompt.
            if (AppStateManager.Instance.TaxUsersOptions.SendFilesOptions == Pfx.TaxServices.Common.SendFilesOptions.PromptEveryTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates Publishing temporary folder if it doesn't exits and pass the file path to temp folder.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns>Full Path to temp folder with filename.</returns>
        public static string GetPublishingTempFolderPath(string fullPath)
        {
            //Create printit and publishing required temp directory
            String tempFolderPath = GetPublishingTempFolder();
            // The temp folder is created on demand, so callers can write to the returned path
            // straight away.
            if (!Directory.Exists(tempFolderPath))
                Directory.CreateDirectory(tempFolderPath);

            // Only the file name of fullPath is kept; files with the same name in different
            // folders map to the same temp path.
            return Path.Combine(tempFolderPath, Path.GetFileName(fullPath));
        }

        /// <summary>
        /// Delete publish folder
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static void DeletePublishTempFolder()
        {
            String tempFolderPath = GetPublishingTempFolder();
            if (!Directory.Exists(tempFolderPath))
                return;
            try
            {
                // A recursive delete removes every file left in the folder, including failed
                // uploads that were never moved back.
                Directory.Delete(tempFolderPath, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "PublishHelper-DeletePublishTempFolder");
                if (PrintExceptionHelper.HandleApplicationException(ex))
                    throw;
            }
        }
        #endregion
        #region Helper methods Document Binder

        /// <summary>
        /// Method for saving the Document binder map into return. Serializes the given Map Object and
        /// writes the stream into the Return Storage.
        /// </summary>
        /// <param name="docBinderMap">Object contains the map of document binder guids for each file.</param>
        /// <param name="taxReturn">Return to write the map into</param>
        public static void SaveDocumentBinderMap(DocumentBinderMap docBinderMap, Tax.Library.Shared.IReturn taxReturn)
        {
            if (null == docBinderMap || null == taxReturn || null == taxReturn.ReturnFile)
                return;
            // Serialize the Map to a memory stream.
            MemoryStream streamToSave = (MemoryStream)StreamHelper.ConvertObjectToStream(docBinderMap);
            if (null == streamToSave)
                return;
            Tax.Library.Shared.PrintRuntimeListener.WriteStream(taxReturn.ReturnFile, streamToSave,
                "/RETURN/DOCUMENTBINDERS");
        }

        /// <summary>
        /// Reads out the Document binder Id from the Return storage and deserializes it into an object.
        /// </summary>
        /// <param name="taxReturn">Return to read the map from.</param>
        /// <returns>DocumentBinderMap blank if the stream is null.</returns>
        public static DocumentBinderMap GetDocumentBinderMap(Tax.Library.Shared.IReturn taxReturn)
        {
            DocumentBinderMap returnMap = new DocumentBinderMap();
            if (null == taxReturn || null == taxReturn.ReturnFile)
                return returnMap;
            // Read the Stream from the Return.
            Stream binderStream = Tax.Library.Shared.PrintRuntimeListener.ReadStream(taxReturn.ReturnFile,
                "/RETURN/DOCUMENTBINDERS");
            if (null == binderStream)
                return returnMap;
            // De Serialize the Object.
            DocumentBinderMap mapReturned = StreamHelper.ConvertStreamToObject<DocumentBinderMap>(binderStream);

            if (null == mapReturned)
                return returnMap;
            returnMap = mapReturned;

            return returnMap;
        }

        #endregion
        #region Helper Methods for Checking Document Installation

        /// <summary>
        /// Test if MELRILIX ProSystemDoc is Installed via Checking the registry entry being present
        /// true -> present, false -> absent.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2200:Rethrowtopreservestackdetails")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static bool IsDocumentInstalled()
        {
            bool installStatus = false;
            try
            {
                //Get the operating system type first
                OperatingSystemType OSType = GetOSSystemType();
                // On an unknown architecture the key stays empty, so the check is skipped and
                // false is returned.
                string subRegistryKey = "";
                // 32bit Operating System
                if (OSType == OperatingSystemType.OS32Bit)
                {
                    subRegistryKey = ConfigurationManager.AppSettings[ConstantData.DOCUMENT_APP_CONFIG_KEY];
                    if (subRegistryKey == null)
                    {
                        subRegistryKey = ConstantData.DOCUMENT_INSTALL_REGISTRY_KEY;
                    }

                }
                // 64bit Operating System
                else if (OSType == OperatingSystemType.OS64Bit)
                {
                    // First try to take 64 bit registry path from Config File.
                    // If key not found then take it from the constant File.
                    subRegistryKey = ConfigurationManager.AppSettings[ConstantData.DOCUMENT_APP_CONFIG_KEYWOW6432];
                    if (subRegistryKey == null)
                    {
                        subRegistryKey = ConstantData.DOCUMENT_INSTALL_REGISTRY_KEY_WOW6432;
                    }
                }
                // If path is found and not null!
                if (!string.IsNullOrEmpty(subRegistryKey))
                {
                    string value;
                    //Verifying for key with true as return rv
                    installStatus = CheckAndGetRegistrySubKeyValue(Registry.LocalMachine
                                            , subRegistryKey, out value);
                }
                return installStatus;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To get OS system type, whether it is 64 bit or 32 bit.
        /// </summary>
        /// <returns>OperatingSystemType</returns>
        public static OperatingSystemType GetOSSystemType()
        {
            OperatingSystemType osSystemType = OperatingSystemType.OSUnknown;
            string sysArchVar = null;
            try
            {
                // Get the system type from environment variable.   
                sysArchVar = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE",
                                EnvironmentVariableTarget.Machine);
                if (sysArchVar == null)
                {
                    osSystemType = OperatingSystemType.OSUnknown;
                }
                else if (sysArchVar.ToLower().Contains("x86"))
                {
                    osSystemType = OperatingSystemType.OS32Bit;
                }
                else if (sysArchVar.ToLower().Contains("64"))
                {
                    osSystemType = OperatingSystemType.OS64Bit;
                }
                else
                {
                    //If neither of the condition then mark the OS is unknow
                    osSystemType = OperatingSystemType.OSUnknown;
                }

            }
            catch (Exception)
            {
                throw;
            }
            return osSystemType;
        }

        #endregion
        #region Helper methods Portal Binder

        /// <summary>
        /// Method for saving the Portal binder map into return. Serializes the given Map Object and
        /// writes the stream into the Return Storage.
        /// </summary>
        /// <param name="portalBinderMap">Object contains the map of portal binder guids for each file.</param>
        /// <param name="taxReturn">Return to write the map into</param>
        public static void SavePortalBinderMap(PortalBinderMap portalBinderMap, Tax.Library.Shared.IReturn taxReturn)
        {
            if (null == portalBinderMap || null == taxReturn || null == taxReturn.ReturnFile)
                return;
            // Serialize the Map to a memory stream.
            MemoryStream streamToSave = (MemoryStream)StreamHelper.ConvertObjectToStream(portalBinderMap);
            if (null == streamToSave)
                return;
            Tax.Library.Shared.PrintRuntimeListener.WriteStream(taxReturn.ReturnFile, streamToSave,
                "/RETURN/PORTALBINDERS");
        }

        /// <summary>
        /// Reads out the Portal binder Id from the Return storage and deserializes it into an object.
        /// </summary>
        /// <param name="taxReturn">Return to read the map from.</param>
        /// <returns>PortalBinderMap blank if the stream is null.</returns>
        public static PortalBinderMap GetPortalBinderMap(Tax.Library.Shared.IReturn taxReturn)
        {
            PortalBinderMap returnMap = new PortalBinderMap();
            if (null == taxReturn || null == taxReturn.ReturnFile)
                return returnMap;
            // Read the Stream from the Return.
            Stream binderStream = Tax.Library.Shared.PrintRuntimeListener.ReadStream(taxReturn.ReturnFile,
                "/RETURN/PORTALBINDERS");
            if (null == binderStream)
                return returnMap;
            // De Serialize the Object.
            PortalBinderMap mapReturned = StreamHelper.ConvertStreamToObject<PortalBinderMap>(binderStream);

            if (null == mapReturned)
                return returnMap;
            returnMap = mapReturned;

            return returnMap;
        }

        #endregion
    }
}
