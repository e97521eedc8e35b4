using System;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.Com
{
    /// <summary>
    /// Describes one metadata lookup as a settable pair: the object id and the file change date it
    /// applies to.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("576FFF14-D4F5-4C95-ABFA-877DC39EA54C")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public interface IMetadataQuery
    {
        IMediaObjectId ObjectId { get; set; }

        DateTime FileChangeDate { get; set; }
    }
}
