namespace MELRILIX.Print.Entities
{
    /// <summary>Short names of the copy types, used in file names and print job names.</summary>
    public static class CopyTypeShortName
    {
        /// <summary>"ACP", "GOV", "KTP", "K1P", "PRP" or "MST"; empty for other copy types.</summary>
        public static string GetCopyTypeShortname(CopyTypeOptions copyType)
        {
            switch (copyType)
            {
                case CopyTypeOptions.Accountant:
                    return "ACP";
                case CopyTypeOptions.Government:
                    return "GOV";
                case CopyTypeOptions.Client:
                    return "KTP";
                case CopyTypeOptions.K1:
                    return "K1P";
                case CopyTypeOptions.Prepared:
                    return "PRP";
                case CopyTypeOptions.Master:
                    return "MST";
                default:
                    return string.Empty;
            }
        }
    }
}
