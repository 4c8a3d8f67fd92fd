using System;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Interface;
using MELRILIX.Tax.UI.CAF;

namespace MELRILIX.Print.Printing.Classes
{
  /// <summary>
  /// Maps each supported output destination to its implementation, using the enum name as the
  /// registration key.
  /// </summary>
  public class PrintContainer : IPrintContainer, IDisposable
  {
    private DependencyContainer _container;
    private bool _disposed;

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the PrintContainer class.
    /// </summary>
    public PrintContainer()
    {
      _container = new DependencyContainer();
      Init();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes the _container for dependent print destinations
    /// </summary>
    public void Init()
    {
      // The keys must be the same ToString() values that GetPrintDestination uses for lookup.
      _container.RegisterType<IPrintDestination, PrinterPrintDestination>(SupportedPrintDestination.Printer.ToString());
      _container.RegisterType<IPrintDestination, XPSPrintDestination>(SupportedPrintDestination.XPS.ToString());
      _container.RegisterType<IPrintDestination, PDFPrintDestination>(SupportedPrintDestination.PDF.ToString());
      _container.RegisterType<IPrintDestination, TIFFPrintDestination>(SupportedPrintDestination.TIFF.ToString());
    }

    /// <summary>
    /// Retrun the print destination from the given type. 
    /// </summary>
    /// <param name="printDestination">Use the element from `SupportedPrintDestination` enumeaerble like `SupportedPrintDestination.PDF` to obtain the print destination.</param>
    /// <returns></returns>
    public IPrintDestination GetPrintDestination(SupportedPrintDestination printDestination)
    {
      // Each destination is resolved by name; a value with no registration depends on what the
      // container does then.
      return _container.Resolve<IPrintDestination>(printDestination.ToString());
    } 
    #endregion

    #region Dispose Pattern
    /// <summary>
    /// Performs desposing resource
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases all managed and unmanaged resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only managed resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // A second call does nothing; the container is released once and then set to null.
      if (!_disposed)
      {
        if (disposing && _container != null)
        {
          _container.Dispose();
        }
        _container = null;
        _disposed = true;
      }
    }
    #endregion

  }
}
