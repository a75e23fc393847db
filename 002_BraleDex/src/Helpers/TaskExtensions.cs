 /*
  * Lets a task run without being awaited while still reporting a failure. Forget attaches a
  * continuation that runs only on a fault and raises the static event with the faulted task and a
  * null sender. Completed or cancelled tasks raise nothing.
  */
 namespace BraleDex.Helpers
{
    using System;
    using System.Threading.Tasks;

    public static class TaskExtensions
    {
        public static event EventHandler<ForgottenExceptionEventArgs> ForgottenExceptionOccurred;

        public static void Forget(this Task task)
        {
            task.ContinueWith(t =>
            {
                ForgottenExceptionOccurred?.Invoke(null, new ForgottenExceptionEventArgs(t));
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public class ForgottenExceptionEventArgs : EventArgs
    {
        public Task FaultedTask { get; }

        public ForgottenExceptionEventArgs(Task task)
        {
            FaultedTask = task;
        }
    }
}
