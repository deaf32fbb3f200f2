namespace LanroLia.Storage.Management.EventsBus
{
    public class EventMessage : EventArgs
    {
    }
}
