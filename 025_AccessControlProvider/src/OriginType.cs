/*
 * Three origin kinds; Linux, as the zero member, is the default value.
 */
namespace AccessControlProvider;

public enum OriginType {
    Linux,
    Windows,
    VCenter
}
