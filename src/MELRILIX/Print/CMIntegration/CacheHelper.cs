using MELRILIX.Infrastructure.Utils;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.CMIntegration
{
    /// <summary>
    /// Cache keys of correspondence letters. A letter is one template filled for one unit and
    /// entity of a return, so those make its key; the key is hashed to serve as a file name.
    /// </summary>
    public static class CacheHelper
    {
        public static string GetCorrespondenceCacheKey(IPrintForm printForm)
        {
            return HashUtility.CreateHash(string.Join("_", printForm.Name, printForm.LetterTemplateGUID, printForm.UnitCode, printForm.CurrentEntity));
        }
    }
}
