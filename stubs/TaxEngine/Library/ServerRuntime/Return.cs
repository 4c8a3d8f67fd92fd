// Stands in for the product's tax engine: a tax return held in memory, as loaded from the sample data.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>
    /// Everything the module reads is computed from the loaded records; named properties and return
    /// file parts are kept in memory for the life of the object.
    /// </summary>
    public partial class Return : IReturn, IReturnInfo
    {
        private readonly Dictionary<string, object> _namedProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _cdsFields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string _clientId;
        private readonly string _returnId;

        public Return(string returnGuid, string clientId, string returnId, TaxSystem taxSystem)
        {
            ReturnGUID = returnGuid;
            _clientId = clientId;
            _returnId = returnId;
            TaxSystem = taxSystem;
            Instances = new List<FormInstance>();
            WorksheetEntities = new List<WorksheetEntity>();
            Units = new List<ReturnUnit>();
            Statements = new List<StatementRecord>();
            SignOffs = new List<DiagSignOff>();
            AnnotationReportManager = new AnnotationReportManager();
            MemoBillOverrides = new Dictionary<string, string[]>();
            TaxruntimeContext = new TaxRuntimeContext();
        }

        public TaxSystem TaxSystem { get; private set; }

        public List<FormInstance> Instances { get; private set; }

        public List<WorksheetEntity> WorksheetEntities { get; private set; }

        public List<ReturnUnit> Units { get; private set; }

        public List<StatementRecord> Statements { get; private set; }

        public List<DiagSignOff> SignOffs { get; private set; }

        public bool IsConsolidatedCorp { get; set; }

        public IReturnInfo ReturnInfo
        {
            get { return this; }
        }

        public ITaxSystemInfo TaxSystemInfo
        {
            get { return TaxSystem.TaxSystemInfo; }
        }

        public string ReturnGUID { get; private set; }

        public SystemVariable SysVars { get; set; }

        public ICDSData CDSData { get; set; }

        public AnnotationReportManager AnnotationReportManager { get; private set; }

        public ElfSettingsManager ElfSettingsManager { get; set; }

        public ReturnFile ReturnFile { get; set; }

        public Dictionary<string, string[]> MemoBillOverrides { get; private set; }

        public MiscellaneousOptions MiscellaneousOptions { get; set; }

        public long PrintSize { get; set; }

        public TaxRuntimeContext TaxruntimeContext { get; private set; }

        public string GetClientID()
        {
            return _clientId;
        }

        public string GetReturnID()
        {
            return _returnId;
        }

        public ITaxSystem GetTaxSystem()
        {
            return TaxSystem;
        }

        public object GetNamedProperty(string name)
        {
            object value;
            return _namedProperties.TryGetValue(name, out value) ? value : null;
        }

        public void SetNamedProperty(string name, object value)
        {
            _namedProperties[name] = value;
        }

        public void SetCdsField(int formNumber, string fieldName, string value)
        {
            _cdsFields[formNumber + "|" + fieldName] = value;
        }

        public string GetCdsField(int formNumber, string fieldName)
        {
            string value;
            return _cdsFields.TryGetValue(formNumber + "|" + fieldName, out value) ? value : string.Empty;
        }

        public List<BoxAuditEntry> GetBoxAuditData()
        {
            var entries = new List<BoxAuditEntry>();
            foreach (FormInstance instance in Instances)
            {
                CatalogForm form = TaxSystem.Info.FindForm(instance.FormName);
                foreach (KeyValuePair<string, string> value in instance.Values)
                {
                    CatalogField field = form.FindField(value.Key);
                    entries.Add(new BoxAuditEntry
                    {
                        FormNumber = form.Number,
                        FormOcc = instance.Entity,
                        Name = value.Key,
                        Offset = field == null ? 0 : field.Offset,
                        Value = value.Value
                    });
                }
            }

            return entries;
        }

        public IEnumerable<ushort> GetStateAndCityUnitsInReturn()
        {
            return Units.Where(u => u.Code != "FD").Select(u => Util.Unit2Num(u.Code)).ToList();
        }

        public IEnumerable<ushort> GetResidentStateAndCityUnitsInReturn()
        {
            return Units.Where(u => u.Code != "FD" && u.Resident).Select(u => Util.Unit2Num(u.Code)).ToList();
        }

        public bool HasBrandFUnits()
        {
            return Units.Any(u => u.Brand == "F");
        }

        public bool isConsolidatedCorpReturn()
        {
            return IsConsolidatedCorp;
        }
    }
}
