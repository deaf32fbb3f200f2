namespace LanroLia.Storage.Management.EventsBus
{
    /// <summary>
    /// Base of the event-bus key sets; each component's keys derive from it.
    /// </summary>
    public abstract class CommonEventKeys
    {
    }
}
