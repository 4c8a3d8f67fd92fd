// Stands in for the product's tax engine: hands the sample return's letters and external objects to the print-service stand-ins.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Pfx.TaxServices.Integration.Factories;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public static partial class SampleReturnLoader
    {
        /// <summary>
        /// The correspondence service gets the return and its tax system's letter templates
        /// (Letters/Letter), the tax print service its external objects (ExternalObjects/ExternalObject);
        /// "file" names each one's file in <paramref name="folder"/>.
        /// </summary>
        private static void LoadPrintServices(XElement root, string folder, Return taxReturn)
        {
            TaxSystemInfo info = taxReturn.TaxSystem.Info;
            CorrespondenceServer.AddReturn(taxReturn, Children(root, "Letters", "Letter").Select(letter => new LetterTemplate
            {
                Year = info.Year,
                ShortCode = info.ShortCode,
                TemplateGuid = Attr(letter, "template", null),
                Tag = Attr(letter, "tag", null),
                TypeName = Attr(letter, "typeName", string.Empty),
                Name = Attr(letter, "name", string.Empty),
                Unit = Attr(letter, "unit", "FD"),
                Paragraphs = File.ReadAllLines(Path.Combine(folder, Attr(letter, "file", null)))
            }));

            foreach (XElement item in Children(root, "ExternalObjects", "ExternalObject"))
            {
                TaxPrintServiceProxy.AddExternalObject(new Guid(Attr(item, "id", null)), Path.Combine(folder, Attr(item, "file", null)));
            }
        }
    }
}
