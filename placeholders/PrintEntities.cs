// Placeholder (area B, deleted at merge): print-form and settings shapes the Lite library uses.
using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    public interface IPrintForm
    {
        string Name { get; }
        string MenuName { get; }
        string LongMenuName { get; }
        string LiteFileName { get; set; }
        PrintFormType FormType { get; }
        uint CurrentEntity { get; set; }
        int CurrentSheet { get; }
        string UnitCode { get; }
    }

    public class PrintForm : IPrintForm
    {
        public string Name { get; set; }
        public string MenuName { get; set; }
        public string LongMenuName { get; set; }
        public string LiteFileName { get; set; }
        public PrintFormType FormType { get; set; }
        public uint CurrentEntity { get; set; }
        public int CurrentSheet { get; set; }
        public string UnitCode { get; set; }
    }

    public class OrganizerPrintForm : IPrintForm
    {
        public string Name { get; set; }
        public string MenuName { get; set; }
        public string LongMenuName { get; set; }
        public string LiteFileName { get; set; }
        public PrintFormType FormType { get; set; }
        public uint CurrentEntity { get; set; }
        public int CurrentSheet { get; set; }
        public string UnitCode { get; set; }
        public int PageNumberCol { get; set; }
        public int PageNumberRow { get; set; }
    }

    public class InterviewPrintForm : IPrintForm
    {
        public string Name { get; set; }
        public string MenuName { get; set; }
        public string LongMenuName { get; set; }
        public string LiteFileName { get; set; }
        public PrintFormType FormType { get; set; }
        public uint CurrentEntity { get; set; }
        public int CurrentSheet { get; set; }
        public string UnitCode { get; set; }
    }

    public enum PrintFormType
    {
        Laser
    }

    public enum CopyTypeOptions
    {
        None
    }

    public class StatementInfo
    {
    }

    public class PrintObjectSettings
    {
        public int NumberOfCopies { get; set; }
    }
}

namespace MELRILIX.Print.Common.Classes
{
    public enum PrintType
    {
        TC,
        PDF
    }
}
