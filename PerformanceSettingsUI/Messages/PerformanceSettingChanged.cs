/*
 * Message naming the storage item whose performance setting was just changed.
 */
using StorageItems;

namespace PerformanceSettingsUI.Messages
{
	public class PerformanceSettingChanged
	{
		public PerformanceSettingChanged( IStorageItem storageItem)
		{
			StorageItem = storageItem;
		}

		public IStorageItem StorageItem { get; }
	}
}
