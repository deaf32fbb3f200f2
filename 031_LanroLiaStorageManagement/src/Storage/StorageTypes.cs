/*
 * Two small shared types: an empty channel-provider class and a model paired with an integer
 * priority.
 */
namespace LanroLia.Storage.Management.Storage
{
    public class HaCommunicationChannelsProvider
    {
    }

    public class PriorityParamsModel<T>
    {
        public T Model { get; set; }
        public int Priority { get; set; }
    }
}
