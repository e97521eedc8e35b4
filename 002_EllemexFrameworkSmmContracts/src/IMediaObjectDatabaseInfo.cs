/*
 * COM-visible interface giving a media object's deleted state, last change index and a settable
 * license-limit flag.
 */
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    [Guid("707C535A-B8B2-489F-BCD8-73A950DA45AB"), ComVisible(true)]
    public interface IMediaObjectDatabaseInfo
    {
        bool IsDeleted { get; }

        long LastChangeIndex { get; }

        bool IsLimitedByLicense { get; set; }
    }
}
