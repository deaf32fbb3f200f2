/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace LanroLia.Platform.Plugin.VSAManagement
{
    public delegate void Notify();
}
