/*
 * Watches the Application event log for records from the console and service sources and turns
 * disk setting change records into UI-thread messages. Start builds an XPath query filtered on the
 * two provider names, attaches the handler and enables the watcher; Dispose releases the watcher.
 * The handler reads the record's second property as raw bytes, converts it to a device ID and
 * publishes DiskPerformanceSettingChangedExternally.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using Caliburn.Micro;
using EventLogs;
using MainApp.Messages;
using IXDEFEN.Core;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;

namespace MainApp.Services
{
    [Singleton(typeof(EventLogService))]
    class EventLogService : Disposable, IStartable
    {
        private EventLogWatcher _applicationEventLogWatcher;
        private readonly IEventAggregator _eventAggregator;

        public EventLogService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        protected override void Dispose(bool disposing)
        {
            _applicationEventLogWatcher?.Dispose();
        }

        public void Start()
        {
            // Any failure while creating or enabling the watcher is swallowed, and the service
            // then runs without updates; Dispose copes with the null watcher.
            try
            {
                var eventLogQuery = new EventLogQuery("Application", PathType.LogName,
                    $"*[System[Provider[@Name='{ConsoleAppEventSource.Name}' or @Name='{ServiceAppEventSource.Name}']]]");

                _applicationEventLogWatcher = new EventLogWatcher(eventLogQuery);
                _applicationEventLogWatcher.EventRecordWritten += EventLogWatcher_EventRecordWritten;
                _applicationEventLogWatcher.Enabled = true;
            }
            catch 
            {
            }
        }

        private void EventLogWatcher_EventRecordWritten(object sender, EventRecordWrittenEventArgs e)
        {
            try
            {
                // Accepts only ID 1 or 2 from either watched source, and only when the record has
                // exactly two properties; ID 3 records and any other shape are ignored.
                if (((e.EventRecord.ProviderName == ConsoleAppEventSource.Name &&
                      (e.EventRecord.Id == (int)SharedEventID.DiskSettingChangeSucceeded || e.EventRecord.Id == (int)SharedEventID.DiskSettingChangeFailed)) ||
                     (e.EventRecord.ProviderName == ServiceAppEventSource.Name &&
                      (e.EventRecord.Id == (int)SharedEventID.DiskSettingChangeSucceeded || e.EventRecord.Id == (int)SharedEventID.DiskSettingChangeFailed))) &&
                    e.EventRecord.Properties.Count == 2)
                {
                    var rawData = e.EventRecord.Properties[1].Value as byte[];
                    // A second property that is not a byte array is skipped without a message.
                    if (rawData != null)
                    {
                        var deviceId = StringHelper.FromRawData(rawData);
                        // The watcher raises its event off the UI thread, so the message is
                        // published on the UI thread for its handlers.
                        _eventAggregator.PublishOnUIThreadAsync(new DiskPerformanceSettingChangedExternally(deviceId));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Unable to show event log record: " + ex.Message);
            }
        }
    }
}
