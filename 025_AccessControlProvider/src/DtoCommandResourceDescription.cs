/*
 * Plain settable carrier naming a command, its owner, its resources and a modify-mode flag; string
 * and array defaults are empty, not null.
 */
namespace AccessControlProvider;

public class DtoCommandResourceDescription
{
    public string RecourceOwnerId { get; set; } = string.Empty;
    public string CommandName { get; set; } = string.Empty;
    public string[] ResourceNames { get; set; } = Array.Empty<string>();
    public bool RequestModifyMode { get; set; }
}
