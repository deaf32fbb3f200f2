namespace LanroLia.Storage.Management.Storage;

/// <summary>
/// A licence file to activate: either its content as base64 text (License) or the file itself
/// (Body).
/// </summary>
public class LicenseUpload
{
    public string License { get; set; }
    public long? ContentLength { get; set; }
    public Stream Body { get; set; }
    public string ContentType { get; set; }

    /// <summary>
    /// The licence file as base64 text, read from Body when License is not given.
    /// </summary>
    public string GetContent()
    {
        if (!string.IsNullOrEmpty(License) || Body == null)
        {
            return License;
        }

        using var buffer = new MemoryStream();
        Body.CopyTo(buffer);
        return Convert.ToBase64String(buffer.ToArray());
    }
}
