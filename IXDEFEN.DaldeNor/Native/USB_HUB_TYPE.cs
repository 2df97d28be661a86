/*
 * Hub kinds, stored as an int, for telling root, 2.0 and 3.0 hubs apart.
 */
namespace DaldeNor.Native
{
	enum USB_HUB_TYPE : int
	{
		UsbRootHub = 1,
		Usb20Hub = 2,
		Usb30Hub = 3,
	}
}
