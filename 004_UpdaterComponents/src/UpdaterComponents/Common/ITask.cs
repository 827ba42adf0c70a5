/*
 * One update step: DoTask runs it, RollBack cleans up after its failure, and Message names it.
 */
namespace UpdaterComponents.Common
{
    public interface ITask
    {
        void DoTask();
        void RollBack();
        string Message { get; set;}
    }
}
