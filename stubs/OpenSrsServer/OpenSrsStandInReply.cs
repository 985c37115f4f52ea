// Stand-in for the OpenSRS reseller API, written from what the plugin sends and reads.

namespace OpenSrsServer;

/// <summary>A reply of the stand-in: success, code, text and attributes.</summary>
public sealed record OpenSrsStandInReply(bool IsSuccess, int Code, string Text, Dictionary<string, object> Attributes)
{
    public static OpenSrsStandInReply Ok(Dictionary<string, object> attributes, int code = 200) =>
        new(true, code, "Command completed successfully", attributes);

    public static OpenSrsStandInReply Fail(int code, string text) => new(false, code, text, []);
}
