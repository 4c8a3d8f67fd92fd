// Stands in for the product's tax engine: loads a return from one plain XML file and a folder of XAML form metadata.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework.Interfaces;
using MELRILIX.Tax.UI.Entities.FormDef;
using Melrilix.Pfx.Fam.Notes.DataContracts;
using ReturnSheetManager = MELRILIX.Tax.Library.SheetManager.SheetManager;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>
    /// Reads the sample return. The XML file's root element is &lt;Return&gt;; its "xaml" attribute
    /// names the metadata folder beside the file (default "Xaml"). The tax system it describes is
    /// registered, so the static lookups (TaxSysProvider, FormMap, WorksheetMap) find it.
    /// </summary>
    public static partial class SampleReturnLoader
    {
        /// <summary>Loads the return from the XML file, or from "Return.xml" when the path is a folder.</summary>
        public static IReturn Load(string path)
        {
            string file = Directory.Exists(path) ? Path.Combine(path, "Return.xml") : path;
            XElement root = XDocument.Load(file).Root;
            string xamlFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Attr(root, "xaml", "Xaml"));

            TaxSystem taxSystem = LoadTaxSystem(root.Element("TaxSystem"), new FolderFormMetaAccess(xamlFolder));
            TaxSystemRegistry.Register(taxSystem);

            var taxReturn = new Return(Attr(root, "guid", null), Attr(root, "clientId", null), Attr(root, "returnId", null), taxSystem);
            taxReturn.PrintSize = long.Parse(Attr(root, "printSize", "0"), CultureInfo.InvariantCulture);
            taxReturn.IsConsolidatedCorp = Flag(root, "consolidatedCorp");
            taxReturn.ReturnFile = new ReturnFile(Flag(root, "specialReturn"));

            LoadForms(root.Element("Forms"), taxReturn);
            LoadReturnRecords(root, taxReturn);
            LoadCds(root.Element("Cds"), taxReturn);
            LoadDiagnostics(root.Element("Diagnostics"), taxReturn);
            LoadAnnotations(root.Element("Annotations"), taxReturn);
            LoadDeletedForms(root, taxReturn);
            LoadTaxReturnInfo(root, taxReturn);
            LoadElfForms(root, taxReturn);
            LoadPrintServices(root, Path.GetDirectoryName(Path.GetFullPath(file)), taxReturn);
            LoadBilling(root);
            LoadPrintForms(root, Path.GetDirectoryName(Path.GetFullPath(file)), taxReturn);
            LoadEstimateForms(root, taxReturn);

            taxReturn.SetNamedProperty("ReturnGuid", taxReturn.ReturnGUID);
            taxReturn.SetNamedProperty("SheetManager", new ReturnSheetManager(taxReturn));
            foreach (XElement property in Children(root, "Properties", "Property"))
            {
                taxReturn.SetNamedProperty(Attr(property, "name", null), ParseProperty(Attr(property, "type", "string"), Attr(property, "value", string.Empty)));
            }

            return taxReturn;
        }

        private static TaxSystem LoadTaxSystem(XElement element, IFormMetaAccess formMeta)
        {
            var info = new TaxSystemInfo(Int(element, "year", 0), Attr(element, "country", null), Attr(element, "shortCode", null), formMeta);
            foreach (XElement formElement in element.Elements("Form"))
            {
                var form = new CatalogForm
                {
                    Number = (ushort)Int(formElement, "number", 0),
                    Name = Attr(formElement, "name", null),
                    MenuName = Attr(formElement, "menu", null),
                    Unit = Attr(formElement, "unit", "FD"),
                    Repeating = Flag(formElement, "repeating"),
                    Installed = Attr(formElement, "installed", "true") == "true",
                    FxType = (byte)Int(formElement, "fxType", 0),
                    AttachMode = Attr(formElement, "attachMode", string.Empty),
                    AttachedTo = Attr(formElement, "attachedTo", null),
                    K3 = Flag(formElement, "k3"),
                    WatermarkVoucher = Flag(formElement, "watermarkVoucher")
                };
                form.NoPrintPages.AddRange(Attr(formElement, "noPrintPages", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => byte.Parse(p, CultureInfo.InvariantCulture)));
                foreach (XElement fieldElement in formElement.Elements("Field"))
                {
                    int index = Int(fieldElement, "index", 0);
                    form.Fields.Add(new CatalogField
                    {
                        Index = index,
                        Box = (short)Int(fieldElement, "box", 0),
                        Name = Attr(fieldElement, "name", null),
                        Caption = Attr(fieldElement, "caption", string.Empty),
                        DataType = (DataType)Enum.Parse(typeof(DataType), Attr(fieldElement, "type", "Text")),
                        TypeCodedIndex = (ushort)Int(fieldElement, "typeCodedIndex", 0),
                        Offset = (ushort)Int(fieldElement, "offset", index),
                        HashTotal = Flag(fieldElement, "hashTotal"),
                        Home = Flag(fieldElement, "home"),
                        LinkCollection = Int(fieldElement, "linkCollection", -1),
                        Row = Int(fieldElement, "row", 0),
                        LinkField = Attr(fieldElement, "linkField", null)
                    });
                }

                foreach (XElement collection in formElement.Elements("LinkCollection"))
                {
                    form.LinkCollections.Add(new CatalogLinkCollection
                    {
                        Index = Int(collection, "index", 0),
                        Form = Attr(collection, "form", null),
                        DataSetLetter = Attr(collection, "dataSet", string.Empty),
                        OverflowForm = Attr(collection, "overflowForm", string.Empty),
                        PageSize = Int(collection, "pageSize", 0),
                        OverflowType = (OverflowType)Enum.Parse(typeof(OverflowType), Attr(collection, "overflowType", "OVERFLOW_WITHIN"))
                    });
                }

                info.Forms.Add(form);
            }

            foreach (XElement worksheetElement in element.Elements("Worksheet"))
            {
                var worksheet = new CatalogWorksheet
                {
                    Number = (ushort)Int(worksheetElement, "number", 0),
                    Unit = Attr(worksheetElement, "unit", "FD"),
                    Description = Attr(worksheetElement, "description", string.Empty),
                    EntityPanel = Flag(worksheetElement, "entityPanel")
                };
                worksheet.Sections.AddRange(worksheetElement.Elements("Section").Select(s => new CatalogSection { Number = Int(s, "number", 0), Description = Attr(s, "description", string.Empty) }));
                worksheet.Fields.AddRange(worksheetElement.Elements("Field").Select(f => new CatalogWorksheetField
                {
                    TypeCodedIndex = (ushort)Int(f, "typeCodedIndex", 0),
                    Description = Attr(f, "description", string.Empty),
                    Row = Int(f, "row", 0),
                    Column = Int(f, "column", 0)
                }));
                info.Worksheets.Add(worksheet);
            }

            foreach (XElement diagElement in element.Elements("DiagText"))
            {
                var text = new CatalogDiagText
                {
                    Block = Int(diagElement, "block", 0),
                    Category = Attr(diagElement, "category", "Informational"),
                    HeadLine = Attr(diagElement, "headLine", string.Empty)
                };
                text.Details.AddRange(diagElement.Elements("Detail").Select(d => d.Value.Trim()));
                info.DiagTexts.Add(text);
            }

            return new TaxSystem(info);
        }

        private static void LoadForms(XElement element, Return taxReturn)
        {
            foreach (XElement instanceElement in Children(element, "Instance"))
            {
                var instance = new FormInstance
                {
                    FormName = Attr(instanceElement, "form", null),
                    Entity = (uint)Int(instanceElement, "entity", 1),
                    Sheet = Int(instanceElement, "sheet", 1),
                    ParentEntity = (uint)Int(instanceElement, "parentEntity", 1),
                    AttachOccurrence = (uint)Int(instanceElement, "attachOccurrence", 1)
                };
                foreach (XElement value in instanceElement.Elements("Value"))
                {
                    instance.Values[Attr(value, "field", null)] = value.Value;
                }

                taxReturn.Instances.Add(instance);
            }
        }

        private static void LoadReturnRecords(XElement root, Return taxReturn)
        {
            taxReturn.Units.AddRange(Children(root, "Units", "Unit").Select(u => new ReturnUnit
            {
                Code = Attr(u, "code", null),
                Resident = Flag(u, "resident"),
                Brand = Attr(u, "brand", string.Empty)
            }));

            taxReturn.SysVars = new SystemVariable(Children(root, "SysVars", "SysVar").ToDictionary(v => Attr(v, "name", null), v => double.Parse(Attr(v, "value", "0"), CultureInfo.InvariantCulture)));

            taxReturn.MiscellaneousOptions = new MiscellaneousOptions(Children(root, "MiscellaneousOptions", "Option").ToDictionary(o => Attr(o, "name", null), o => Attr(o, "value", string.Empty)));

            foreach (XElement memo in Children(root, "MemoBillOverrides", "Override"))
            {
                taxReturn.MemoBillOverrides[Attr(memo, "form", null)] = new[] { Attr(memo, "name", string.Empty), Attr(memo, "price", string.Empty) };
            }

            taxReturn.ElfSettingsManager = new ElfSettingsManager(new ElfSettings(Children(root, "Elf", "State").Select(s => Tuple.Create(
                Attr(s, "unit", null),
                (EfiMenu)Enum.Parse(typeof(EfiMenu), Attr(s, "menu", "Efi")),
                (EfiState)Enum.Parse(typeof(EfiState), Attr(s, "state", null)))).ToList()));

            taxReturn.WorksheetEntities.AddRange(Children(root, "WorksheetEntities", "Entity").Select(e => new WorksheetEntity
            {
                Worksheet = (ushort)Int(e, "worksheet", 0),
                Occ = (uint)Int(e, "occ", 1),
                Description = Attr(e, "description", string.Empty)
            }));

            foreach (XElement statementElement in Children(root, "Statements", "Statement"))
            {
                var statement = new StatementRecord
                {
                    FormNumber = FormNumber(taxReturn, statementElement),
                    Entity = (uint)Int(statementElement, "entity", 1),
                    Sheet = Int(statementElement, "sheet", 1),
                    Title = Attr(statementElement, "title", string.Empty),
                    Landscape = Flag(statementElement, "landscape")
                };
                statement.Lines.AddRange(statementElement.Elements("Line").Select(l => Tuple.Create(Attr(l, "description", string.Empty), Attr(l, "amount", string.Empty))));
                taxReturn.Statements.Add(statement);
            }

            foreach (XElement part in Children(root, "Parts", "Part"))
            {
                string content = part.HasElements ? string.Concat(part.Nodes().Select(n => n.ToString())) : part.Value;
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
                {
                    taxReturn.ReturnFile.WritePart(Attr(part, "path", null), stream);
                }
            }
        }

        private static void LoadCds(XElement element, Return taxReturn)
        {
            XElement preparer = element.Element("Preparer");
            XElement invoice = element.Element("PracticeInvoice");
            var cds = new CDSDataContract
            {
                TaxPreparerInfo = new TaxPreparerInfo
                {
                    CiGreeting = Attr(preparer, "ciGreeting", string.Empty),
                    POFPOPrntTickAccCpy = Attr(preparer, "printTickMarksOnAccountantCopy", "F"),
                    RcsGuid = Attr(preparer, "rcsGuid", Guid.Empty.ToString()),
                    TransmittalHeadLine1 = Attr(preparer, "headLine1", string.Empty),
                    TransmittalHeadLine2 = Attr(preparer, "headLine2", string.Empty),
                    TransmittalHeadLine3 = Attr(preparer, "headLine3", string.Empty),
                    TransmittalHeadLine4 = Attr(preparer, "headLine4", string.Empty),
                    PracticeInvoiceAmount = new PracticeInvoiceAmount(
                        new PracticeInvoiceAmountConfig { IsSendInvoiceAmountEnabled = Attr(invoice, "sendAmount", "F"), BillingTrnDesc = Attr(invoice, "billingDescription", string.Empty) },
                        Flag(invoice, "needInvoiceCalc"))
                },
                LastKnownCommonClientProfile = ClientProfile(element, "LastKnown"),
                ReturnSpecificCommonClientProfile = ClientProfile(element, "ReturnSpecific")
            };
            taxReturn.CDSData = cds;

            foreach (XElement field in element.Elements("Field"))
            {
                taxReturn.SetCdsField(Int(field, "form", 0), Attr(field, "name", null), Attr(field, "value", string.Empty));
            }
        }

        private static CommonClientProfile ClientProfile(XElement cds, string kind)
        {
            XElement profile = cds.Elements("ClientProfile").FirstOrDefault(p => Attr(p, "kind", null) == kind);
            return profile == null ? null : new CommonClientProfile { PrimaryEMail = Attr(profile, "email", string.Empty) };
        }

        /// <summary>The diagnostic table is kept as the named property "DiagTable"; sign-offs beside it.</summary>
        private static void LoadDiagnostics(XElement element, Return taxReturn)
        {
            var table = new DiagTableEntryCollection();
            foreach (XElement diag in Children(element, "Diag"))
            {
                var entry = new DiagTableEntry
                {
                    FormNumber = (ushort)FormNumber(taxReturn, diag),
                    Occurrence = (uint)Int(diag, "occ", 1),
                    BlockNo = Int(diag, "block", 0),
                    DiagType = Int(diag, "type", 1),
                    DiagParam = double.Parse(Attr(diag, "param", "0"), CultureInfo.InvariantCulture)
                };
                table.Add(entry);

                string signedOffBy = Attr(diag, "signedOffBy", null);
                if (signedOffBy != null)
                {
                    taxReturn.SignOffs.Add(new DiagSignOff
                    {
                        FormNumber = entry.FormNumber,
                        Occurrence = entry.Occurrence,
                        BlockNo = entry.BlockNo,
                        SignedOffBy = signedOffBy,
                        SignedOffDateUtc = DateTime.Parse(Attr(diag, "signedOffDateUtc", null), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                    });
                }
            }

            taxReturn.SetNamedProperty("DiagTable", table);
        }

        private static void LoadAnnotations(XElement element, Return taxReturn)
        {
            AnnotationReportManager reports = taxReturn.AnnotationReportManager;
            foreach (XElement estimate in Children(element, "Estimate"))
            {
                AnnotationReportEntry entry = Entry(estimate, taxReturn);
                entry.EstimateData = new EstimateData
                {
                    IsGovtEstimate = Flag(estimate, "govt"),
                    WorksheetName = Attr(estimate, "worksheetName", string.Empty),
                    SectionName = Attr(estimate, "sectionName", string.Empty),
                    EntityName = Attr(estimate, "entityName", string.Empty),
                    FieldName = entry.Caption
                };
                reports.EstimateReport.Add(entry);
            }

            foreach (XElement overrideElement in Children(element, "Override"))
            {
                reports.OverrideReport.Add(Entry(overrideElement, taxReturn));
            }

            foreach (XElement note in Children(element, "Note"))
            {
                AnnotationReportEntry entry = Entry(note, taxReturn);
                entry.WorkProductNote = new WorkProductNote
                {
                    Subject = Attr(note, "subject", string.Empty),
                    Content = string.Join(Environment.NewLine, note.Value.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)),
                    WorkProductNoteCommonInfo = new WorkProductNoteCommonInfo { WorkProductNoteTypeName = Attr(note, "type", string.Empty) }
                };
                reports.NotesReport.Add(entry);
            }

            foreach (XElement list in Children(element, "List"))
            {
                AnnotationReportEntry entry = Entry(list, taxReturn);
                var template = new ListTemplate { Caption = Attr(list, "caption", entry.Caption) };
                template.Records.AddRange(list.Elements("Record").Select(r => (IListRecord)new ListRecord(Attr(r, "description", string.Empty), Amount(r, "amount"), Amount(r, "prior"))));
                entry.ListTemplate = template;
                reports.ListReport.Add(entry);
            }

            foreach (XElement tick in Children(element, "TickMark"))
            {
                AnnotationReportEntry entry = Entry(tick, taxReturn);
                entry.TickMarkData = new TickMarkData
                {
                    IsReversed = Flag(tick, "reversed"),
                    IsSecondTickReversed = Flag(tick, "secondReversed")
                };
                reports.TickMarkReport.Add(entry);
            }

            foreach (XElement inputOverride in Children(element, "InputOverride"))
            {
                AnnotationReportEntry entry = Entry(inputOverride, taxReturn);
                entry.InputOverrideData = new InputOverrideData
                {
                    EntityName = Attr(inputOverride, "entityName", string.Empty),
                    FieldName = entry.Caption,
                    SectionName = string.Empty,
                    WorksheetName = string.Empty
                };
                reports.InputOverrideReport.Add(entry);
            }
        }

        /// <summary>
        /// The annotated field: "form" and "field" name it in the catalog, "entity" and "sheet" its
        /// occurrence; the value is the "value" attribute or else the entered value; the worksheet
        /// position comes from "ws" and the attributes beside it.
        /// </summary>
        private static AnnotationReportEntry Entry(XElement element, Return taxReturn)
        {
            TaxSystemInfo catalog = taxReturn.TaxSystem.Info;
            CatalogForm form = catalog.FindForm(Attr(element, "form", string.Empty));
            CatalogField field = form == null ? null : form.FindField(Attr(element, "field", string.Empty));
            uint entity = (uint)Int(element, "entity", 1);
            int sheet = Int(element, "sheet", 1);

            string value = Attr(element, "value", null);
            if (value == null && field != null)
            {
                FormInstance instance = taxReturn.Instances.FirstOrDefault(i => string.Equals(i.FormName, form.Name, StringComparison.OrdinalIgnoreCase) && i.Entity == entity && i.Sheet == sheet);
                if (instance == null || !instance.Values.TryGetValue(field.Name, out value))
                {
                    value = string.Empty;
                }
            }

            ushort worksheet = (ushort)Int(element, "ws", 0);
            return new AnnotationReportEntry
            {
                FormNumber = form == null ? 0u : form.Number,
                Occurance = entity,
                TypeCodedFieldIndex = (ushort)Int(element, "typeCodedIndex", field == null ? 0 : field.TypeCodedIndex),
                Caption = Attr(element, "caption", field == null ? string.Empty : field.Caption),
                Value = value ?? string.Empty,
                InterviewFieldInfo = new InterviewFieldInfo
                {
                    ViewFormNumber = form == null ? (ushort)0 : form.Number,
                    EntityOccuranceNumber = entity,
                    ViewFormSheet = sheet,
                    FieldIndex = field == null ? 0 : field.Index
                },
                WorksheetFieldInfo = new WorksheetFieldInfo
                {
                    WorksheetNumberParent = worksheet,
                    WorksheetNumberTarget = (ushort)Int(element, "wsTarget", worksheet),
                    SectionNumber = (ushort)Int(element, "wsSection", 0),
                    SectionOrder = Int(element, "sectionOrder", 0),
                    ChildSectionOrder = Int(element, "childSectionOrder", -1),
                    SectionInstance = Int(element, "sectionInstance", 1),
                    ParentSectionInstance = Int(element, "parentSectionInstance", 1),
                    OccurrenceNumberParent = (uint)Int(element, "occParent", (int)entity),
                    OccurrenceNumberChild = (uint)Int(element, "occChild", 1),
                    AlternateWorksheet = (ushort)Int(element, "altWs", 0),
                    RowNumber = Int(element, "row", 0)
                }
            };
        }

        private static int FormNumber(Return taxReturn, XElement element)
        {
            return taxReturn.TaxSystem.Info.GetFormNumber(Attr(element, "form", string.Empty));
        }

        private static object ParseProperty(string type, string value)
        {
            switch (type)
            {
                case "bool":
                    return bool.Parse(value);
                default:
                    return value;
            }
        }

        private static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent == null ? Enumerable.Empty<XElement>() : parent.Elements(name);
        }

        private static IEnumerable<XElement> Children(XElement root, string group, string name)
        {
            return Children(root.Element(group), name);
        }

        private static string Attr(XElement element, string name, string fallback)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? fallback : attribute.Value;
        }

        private static int Int(XElement element, string name, int fallback)
        {
            string value = Attr(element, name, null);
            return value == null ? fallback : int.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool Flag(XElement element, string name)
        {
            return Attr(element, name, "false") == "true";
        }

        private static double? Amount(XElement element, string name)
        {
            string value = Attr(element, name, null);
            return value == null ? (double?)null : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
