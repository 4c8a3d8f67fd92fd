// Stands in for the product's tax engine: one status of the practice invoice amount (the amount, what it records and its description).
using System;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.ServerRuntime.CDSData
{
    public class PracticeInvoiceAmountStatus : IPracticeInvoiceAmountStatus
    {
        public PracticeInvoiceAmountStatus(double amount, PracticeInvoiceAmountStatusEnum status, string description, DateTime time)
        {
            Amount = amount;
            Status = status;
            Description = description;
        }

        public double Amount { get; private set; }

        public PracticeInvoiceAmountStatusEnum Status { get; private set; }

        public string Description { get; private set; }
    }
}
