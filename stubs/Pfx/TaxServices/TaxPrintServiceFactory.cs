// Stands in for the tax print service and its client factory, a server that can't be had: it serves external objects (documents kept with a return) locally, from the sample files the sample return loader registered, as XPS packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace MELRILIX.Pfx.TaxServices.Integration.Factories
{
    public static class TaxPrintServiceFactory
    {
        public static TaxPrintServiceProxy GetProxy()
        {
            return new TaxPrintServiceProxy();
        }
    }

    public class TaxPrintServiceProxy
    {
        private static readonly Dictionary<Guid, string> ExternalObjects = new Dictionary<Guid, string>();

        internal static void AddExternalObject(Guid id, string file)
        {
            lock (ExternalObjects)
            {
                ExternalObjects[id] = file;
            }
        }

        /// <summary>The object as an XPS package: an .xps file as it is, an XPS fixed page (.fpage) packed alone.</summary>
        public byte[] GetExternalObject(Guid id)
        {
            string file;
            lock (ExternalObjects)
            {
                if (!ExternalObjects.TryGetValue(id, out file))
                {
                    throw new ArgumentException("No external object " + id + ".", "id");
                }
            }
            using (var package = new MemoryStream())
            {
                Aspose.PageText.WriteXps(new[] { Aspose.PageText.ReadFixedPage(XDocument.Load(file).Root) }, package);
                return package.ToArray();
            }
        }
    }
}
