// Stands in for the product's tax UI: the container a shell registers as a service to hand the open return to its modules.
using System;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities;

namespace MELRILIX.Tax.UI.Shared
{
    public interface IIOCContainer
    {
        IReturnManager ReturnManager { get; }
    }

    public interface IReturnManager
    {
        /// <summary>The GUID of the managed return.</summary>
        Guid ReturnGuid { get; }

        /// <summary>The managed return.</summary>
        IReturn Get();

        ReturnOptions GetOptions();

        void ClearThreadSlotInfo();
    }

    public class IOCContainer : IIOCContainer
    {
        public IOCContainer(IReturnManager returnManager)
        {
            ReturnManager = returnManager;
        }

        public IReturnManager ReturnManager { get; private set; }
    }
}
