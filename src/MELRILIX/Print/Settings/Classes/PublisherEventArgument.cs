using System;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Settings.Classes
{
    /// <summary>
    /// The argument of the publishing topics (topic://InitializePrintDocument, ...Engagement,
    /// ...Portal): the kind of print, the publish parameters, and what was printed.
    /// </summary>
    public class PublisherEventArgument : EventArgs
    {
        public PublisherEventArgument(PrintType printType, PublishParameters publishParameters, PrintItem printItem)
        {
            PrintType = printType;
            PublishParameters = publishParameters;
            PrintItem = printItem;
        }

        public PublisherEventArgument(PrintType printType, PublishParameters publishParameters, PrintObjectSettings printObjectSettings)
        {
            PrintType = printType;
            PublishParameters = publishParameters;
            PrintObjectSettings = printObjectSettings;
        }

        public PrintType PrintType { get; private set; }

        public PublishParameters PublishParameters { get; private set; }

        /// <summary>The printed item of a quick print; null otherwise.</summary>
        public PrintItem PrintItem { get; private set; }

        /// <summary>The printed copy's settings of an entire return or blank organizer print; null otherwise.</summary>
        public PrintObjectSettings PrintObjectSettings { get; private set; }
    }
}
