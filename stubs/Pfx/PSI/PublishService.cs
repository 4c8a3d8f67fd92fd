// Stands in for the publishing service (PSI), a server that can't be had here: it stores each file in a
// folder per destination and client under the folder the appSettings entry "PublishServiceRoot" names
// (by default "PublishService" under the temp folder), and answers per file from what it did.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Exceptions;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;

namespace MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing
{
    /// <summary>
    /// Document files go to Document/&lt;client ID&gt;, Portal files to Portal/&lt;client GUID&gt;, Engagement
    /// files to Engagement/&lt;binder GUID&gt; (a file without a binder goes to a new binder of the batch).
    /// A file keeps the ID it came with, or gets a new one. A missing file fails with -2, an empty one
    /// with -3, one that can't be stored with -1.
    /// </summary>
    public class PublishService : IPublishServiceContract
    {
        /// <summary>appSettings key of the folder the published files are stored under.</summary>
        public const string RootSetting = "PublishServiceRoot";

        public const int StoreFailedErrorCode = -1;
        public const int MissingFileErrorCode = -2;
        public const int EmptyFileErrorCode = -3;

        public static string Root
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[RootSetting];
                return string.IsNullOrWhiteSpace(configured) ? Path.Combine(Path.GetTempPath(), "PublishService") : configured;
            }
        }

        public PublishStatus Publish(int interfaceAttachmentType, PublishToDocDataContract dataContract)
        {
            string folder = CreateFolder("Document", dataContract.ClientID);
            foreach (IDocFileInfoDataContract file in dataContract.FileList)
            {
                if (Store(file, folder) && file.Id == Guid.Empty)
                {
                    file.Id = Guid.NewGuid();
                }
            }

            return StatusOf(dataContract.FileList);
        }

        public PublishStatus Publish(int interfaceAttachmentType, PublishToEngDataContract dataContract)
        {
            Guid batchBinder = Guid.NewGuid();
            foreach (IEngFileInfoDataContract file in dataContract.FileList)
            {
                Guid binder = file.BinderGuid == Guid.Empty ? batchBinder : file.BinderGuid;
                if (Store(file, CreateFolder("Engagement", binder.ToString())))
                {
                    file.BinderGuid = binder;
                    if (file.WorkPaperGuid == Guid.Empty)
                    {
                        file.WorkPaperGuid = Guid.NewGuid();
                    }
                }
            }

            dataContract.IsBatchSuccessful = dataContract.FileList.All(f => f.IsPublishSuccessful);
            return StatusOf(dataContract.FileList);
        }

        public PublishStatus Publish(int interfaceAttachmentType, PublishToPortalDataContract dataContract)
        {
            string folder = CreateFolder("Portal", dataContract.ClientGuid.ToString());
            foreach (IPortalFileInfoDataContract file in dataContract.FileList)
            {
                if (Store(file, folder) && file.Id == Guid.Empty)
                {
                    file.Id = Guid.NewGuid();
                }
            }

            return StatusOf(dataContract.FileList);
        }

        private static string CreateFolder(string destination, string client)
        {
            string folder = Path.Combine(Root, destination, client);
            try
            {
                Directory.CreateDirectory(folder);
                return folder;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                throw new PSIApplicationException("5001", "Publishing storage unavailable: " + folder, ex);
            }
        }

        /// <summary>Copies the file into the folder and records the answer on it.</summary>
        private static bool Store(IFileInfoDataContract file, string folder)
        {
            int errorCode = 0;
            if (!File.Exists(file.FilePath))
            {
                errorCode = MissingFileErrorCode;
            }
            else if (new FileInfo(file.FilePath).Length == 0)
            {
                errorCode = EmptyFileErrorCode;
            }
            else
            {
                try
                {
                    File.Copy(file.FilePath, Path.Combine(folder, Path.GetFileName(file.FilePath)), true);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    errorCode = StoreFailedErrorCode;
                }
            }

            file.IsPublishSuccessful = errorCode == 0;
            file.ErrorInfo = errorCode == 0 ? (PublishErrorInfo?)null : new PublishErrorInfo { ErrorCode = errorCode };
            return file.IsPublishSuccessful;
        }

        private static PublishStatus StatusOf<T>(List<T> files) where T : IFileInfoDataContract
        {
            return files.All(f => f.IsPublishSuccessful) ? PublishStatus.Success : PublishStatus.Failed;
        }
    }
}
