using System;
using System.Linq;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Ui.Reports;
namespace MELRILIX.Print.Printing.Classes
{
	/// <summary>
	/// A skeleton builder that must be derived for as a report builder
	/// </summary>
	public abstract class DocumentBuilder : IDisposable
	{
        #region Variable declarations

        /// <summary>
        /// Stays null until SetTransimtalsEntries is called, and TransmittalEntries returns null
        /// until then.
        /// </summary>
        private DiagTableEntryCollection _TransEntries = null;
        /// <summary>
        /// Assigned in the constructor and not read anywhere in this class.
        /// </summary>
        private DocumentType _Type;

		int _year;
		string _country;
		string _productType;

        #endregion
				
		/// <summary>
		/// Creates the fix document
		/// </summary>
		protected abstract void CreateFxFixedDocument();

		/// <summary>
		/// Returns the fix document
		/// </summary>
		/// <returns>MELRILIX.Print.FxControlLibrary.Lite.BitFlow.FixedDocument</returns>
		public abstract FxControlLibrary.Lite.Model.FixedDocument GetFxFixedDocument();

		/// <summary>
		/// Prepare the report
		/// </summary>
				
		public abstract void PrepareReport(IReturn taxReturn);

        /// <summary>
        /// Set up the transmittal object, if any
        /// </summary>
        public void SetTransimtalsEntries(DiagTableEntryCollection transEntries)
        {
            _TransEntries = transEntries;
        }

        /// <summary>
        /// Set up the transmittal object, if any
        /// </summary>
        public DiagTableEntryCollection TransmittalEntries
        {
            get
            {
                return _TransEntries;
            }
        }
       

		public int Year
		{
			get
			{
				return _year;
			}
		}
	
		public string Country
		{
			get
			{
				return _country;
			}
		}
	
		public string ProductType
		{
			get
			{
				return _productType;
			}
		}

		/// <summary>
		/// Only stores the values passed in; the properties are read-only, so they keep these
		/// values for the builder's whole lifetime.
		/// </summary>
		public DocumentBuilder(DocumentType doctype, int year, string country, string producttype)
		{
            this._Type = doctype;

			_year = year;
			_country = country;
			_productType = producttype;
		}

        #region IDisposable members

        /// <summary>
        /// Implements IDisposable
        /// </summary>
        public void Dispose()
        {
            // We really want to dispose
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements IDisposable
        /// 1) Dispose of unmanaged resources HERE and return
        /// 2) If reallyDispose is not true then return
        /// 3) Dispose of managed resources HERE and return
        /// </summary>
        /// <param name="reallyDispose">whether the method should really dispose of the object</param>
        protected virtual void Dispose(bool reallyDispose)
        {
        }
        #endregion

    }
}
