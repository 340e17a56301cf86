/*
 * Adds the device's manufacturer, model, OS version, build number, app version and device id to
 * each Serilog event it enriches.
 */
using QuadeVio.Catalyst.Core;
using Serilog.Core;
using Serilog.Events;

namespace QuadeVio.Catalyst.Infrastructure
{
    /// <summary>Adds the device's details to every log event.</summary>
    public class LogEnricher : ILogEventEnricher
    {
        readonly DeviceDetail deviceDetail;

        public LogEnricher(DeviceDetail deviceDetail)
        {
            this.deviceDetail = deviceDetail;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // AddPropertyIfAbsent keeps a property that is already on the event, so a value the
            // caller logged under one of these names is not overwritten.
            void Add(string name, string value) => logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(name, value));
            Add("Manufacturer", deviceDetail.Manufacturer);
            Add("Model", deviceDetail.Model);
            Add("OSVersion", deviceDetail.OSVersion);
            Add("BuildNumber", deviceDetail.BuildNumber);
            Add("AppVersion", deviceDetail.AppVersion);
            Add("DeviceId", deviceDetail.DeviceId);
        }
    }
}
