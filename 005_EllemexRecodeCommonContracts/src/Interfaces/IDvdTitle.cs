namespace Ellemex.Recode.CommonContracts.Interfaces
{
    /// <summary>
    /// A title of a DVD: a stream container with its audio, video and subtitle streams.
    /// </summary>
    public interface IDvdTitle : IStreamContainer
    {
    }
}
