// Stand-in for the TalroNex task provider (not the real library, which is not served here): runs the
// action it is handed and lets any error through to the caller (ERPServices retries and logs it).
namespace TalroNex.TaskProviders;

public sealed class TaskProvider
{
    public static TaskProvider Instance { get; } = new();

    private TaskProvider()
    {
    }

    public Task SafeExcuteAsync(Func<Task> action) => action();

    public Task SafeExcuteAsync<T>(Func<T, Task> action, T parameter) => action(parameter);

    public Task SafeExcuteAsync<T>(Func<Guid, T, Task> action, Guid idempotentId, T parameter) => action(idempotentId, parameter);
}
