/*
 * Message carrying a device ID taken from a watched event log record.
 */
namespace MainApp.Messages
{
    class DiskPerformanceSettingChangedExternally
    {
        public DiskPerformanceSettingChangedExternally(string deviceID)
        {
            DeviceID = deviceID;
        }

        public string DeviceID { get; }
    }
}
