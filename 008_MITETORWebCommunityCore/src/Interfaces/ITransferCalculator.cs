namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Works out rate, percentage and time left of a transfer from the bytes reported.
    /// </summary>
    public interface ITransferCalculator
    {
        long TotalBytes { get; }
        double TransferRate { get; }
        int PercentageTransfered { get; }
        long TimeLeft { get; }
        long TransferedBytes { get; }
        long ReportTransferedBytes(long bytesTransfered);
        void Reset();
        void Reset(long totalBytes);
        void Pause();
        void Resume();
        void Start(long totalBytes);
    }
}
