/*
 * Contract for an operation that is started, can be aborted, reports numeric progress and ends in
 * a result state.
 */
namespace CommonContracts
{
    public interface IProgressedOperation
    {
        ProgressedOperationResult State { get; }
        double Progress { get; }
        void Start();
        void Abort();
    }

    public enum ProgressedOperationResult
    {
        Undefined = 0,
        Aborted = 1,
        Failed = 2,
        Finished = 3,
    }
}
