// Stands in for the product's tax UI: the return manager, which holds the open return and its options.
using System;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Shared;

namespace MELRILIX.Tax.UI.Return
{
    public class ReturnManager : IReturnManager, IDisposable
    {
        private readonly ReturnOptions _options = new ReturnOptions();
        private IReturn _return;

        /// <param name="context">The library context the manager serves; null for a host without one.</param>
        public ReturnManager(IFxLibraryContext context)
        {
        }

        public bool IsServerModeOn { get; set; }

        public Guid ReturnGuid
        {
            get { return new Guid(_return.ReturnGUID); }
        }

        public IReturn Get()
        {
            return _return;
        }

        public ReturnOptions GetOptions()
        {
            return _options;
        }

        /// <summary>Takes the (recalculated) return and maps it to this manager's options.</summary>
        public void ReInitAfterCalc(IReturn taxReturn)
        {
            _return = taxReturn;
            ReturnOptionsMap.AddReturn(taxReturn, _options);
        }

        /// <summary>The stand-in keeps no per-thread slots, so there is nothing to clear.</summary>
        public void ClearThreadSlotInfo()
        {
        }

        public void Dispose()
        {
            if (_return != null)
            {
                ReturnOptionsMap.RemoveReturn(_return);
                _return = null;
            }
        }
    }
}
