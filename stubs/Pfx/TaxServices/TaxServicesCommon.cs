// Stands in for the tax services' common library: the user's tax options and the secret decryption helper.
// The secret store whose key encrypts these values can't be had: CryptoHelper keeps values as given and decrypts nothing.

namespace MELRILIX.Pfx.TaxServices.Common
{
    /// <summary>When printed return files are sent to the publishers.</summary>
    public enum SendFilesOptions
    {
        PromptEveryTime
    }

    /// <summary>The signed-in user's tax options that publishing reads.</summary>
    public class TaxUsersOptions
    {
        /// <summary>Send return files to Document.</summary>
        public bool? IsSndRtnFlsToPfxDoc { get; set; }

        /// <summary>Send return files to Engagement.</summary>
        public bool? IsSndRtnFlsToPfxEngmt { get; set; }

        public SendFilesOptions SendFilesOptions { get; set; }
    }
}

namespace MELRILIX.Pfx.TaxServices.Common.Helpers
{
    public static class CryptoHelper
    {
        /// <summary>The value as given: no secret store here, so nothing is decrypted.</summary>
        public static string GetDecryptedValue(string value)
        {
            return value;
        }
    }
}
