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
        }

        public PublisherEventArgument(PrintType printType, PublishParameters publishParameters, PrintObjectSettings printObjectSettings)
        {
            PrintType = printType;
            PublishParameters = publishParameters;
        }

        public PrintType PrintType { get; private set; }

        public PublishParameters PublishParameters { get; private set; }
    }
}
