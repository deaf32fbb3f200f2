/*
 * Reads Widget JSON by looking up its "name" property, picking the concrete WidgetData type for
 * that name, and filling a new Widget from the whole object. Only reading is supported; the three
 * usage names share one data type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.REST_models.ResourceUsage;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets
{
    public sealed class WidgetConverter : JsonConverter
    {
        public WidgetConverter() : base()
        {
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// False makes Json.NET write Widget with its default serialization, so the serializer does
        /// not call WriteJson.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Matches Widget exactly, so subclasses of Widget are not handled by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(Widget));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading into a JObject consumes the reader, so the object can be checked for its
            // name and then read again by Populate.
            var obj = JObject.Load(reader);

            var widgetName = (string)obj["name"];

            Widget widget = null;

            switch (widgetName)
            {
                case "summary":
                    return Read<LanroLia.Platform.InterfaceProvider.Widgets.Models.SummaryWidgetData>(serializer, obj);
                case "virtualDiskAvailability":
                    return Read<VirtualDiskAvailabilityWidgetData>(serializer, obj);
                case "cpuUsage":
                    return Read<ResourceUsageWidgetData>(serializer, obj);
                case "memoryUsage":
                    return Read<ResourceUsageWidgetData>(serializer, obj);
                case "storageUsage":
                    return Read<ResourceUsageWidgetData>(serializer, obj);
                default:
                    // widget is still null here, so any unmatched name, including a missing or
                    // null "name", ends in InvalidOperationException.
                    return widget ?? throw new InvalidOperationException($"Unknown widget name '{widgetName}'.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static Widget Read<TData>(JsonSerializer serializer, JObject obj) where TData : WidgetData, new()
        {
            var widget = new Widget();

            // Setting Data to the concrete TData first lets Populate fill that instance in place
            // rather than build one from Data's declared type, under Json.NET's default reuse of
            // existing objects.
            widget.Data = new TData();
            serializer.Populate(obj.CreateReader(), widget);

            return widget;
        }
    }
}
