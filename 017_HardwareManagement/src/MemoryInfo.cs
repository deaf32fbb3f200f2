/*
 * Mutable memory figures; the Linux provider fills them in bytes, and unparsed ones stay zero.
 */
namespace HardwareManagement
{
    public class MemoryInfo
    {
        public decimal Total;
        public decimal Used;
        public decimal Free;
    }
}
