// Stand-in for the Hostpanel SDK, which no package registry serves: only what the plugin and its host calls.

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>The outcome of an operation that gives no value.</summary>
public sealed record OperationResult<TReason>(ResultStatus Status, TReason? Reason)
    where TReason : struct
{
    public static OperationResult<TReason> Done() => new(ResultStatus.Done, null);

    public static OperationResult<TReason> AlreadyDone() => new(ResultStatus.AlreadyDone, null);

    public static OperationResult<TReason> NotFound() => new(ResultStatus.NotFound, null);

    public static OperationResult<TReason> NotSupported() => new(ResultStatus.NotSupported, null);

    public static OperationResult<TReason> Refused(TReason reason) => new(ResultStatus.Refused, reason);
}
