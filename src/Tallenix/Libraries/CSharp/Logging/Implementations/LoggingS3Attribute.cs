namespace Tallenix.Libraries.CSharp.Logging.Implementations;

[AttributeUsage(AttributeTargets.Method)]
public class LoggingS3Attribute : Attribute
{
    public bool SaveToS3 { get; set; }

    /// <summary>
    /// Defaults to true so a bare attribute turns S3 upload on; false turns it off for that
    /// endpoint.
    /// </summary>
    public LoggingS3Attribute(bool saveToS3 = true)
    {
        SaveToS3 = saveToS3;
    }
}
