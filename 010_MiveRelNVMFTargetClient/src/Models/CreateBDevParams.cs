/*
 * Name, size in megabytes and block size, passed as arguments to the bdev creation scripts.
 */
namespace Spdk.Client.Models;

public class CreateBDevParams
{
    public string DeviceName { get; set; }
    public int SizeInMb { get; set; }
    public int BlockSize { get; set; }
}
