// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>The outcome of an operation that gives a value when it is done.</summary>
public sealed record ValueResult<T, TReason>(ResultStatus Status, T? Value, TReason? Reason)
    where TReason : struct
{
    public static ValueResult<T, TReason> Done(T value) => new(ResultStatus.Done, value, null);

    public static ValueResult<T, TReason> AlreadyDone(T value) => new(ResultStatus.AlreadyDone, value, null);

    public static ValueResult<T, TReason> NotFound() => new(ResultStatus.NotFound, default, null);

    public static ValueResult<T, TReason> NotSupported() => new(ResultStatus.NotSupported, default, null);

    public static ValueResult<T, TReason> Refused(TReason reason) => new(ResultStatus.Refused, default, reason);
}
