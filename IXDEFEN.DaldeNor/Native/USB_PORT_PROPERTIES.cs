/*
 * Port property bit flags that can be combined. For example, 0x09 means the port is user
 * connectable and has a Type-C connector.
 */
using System;

namespace DaldeNor.Native
{
	[Flags]
	enum USB_PORT_PROPERTIES : int
	{
		PortIsUserConnectable = 0x01,
		PortIsDebugCapable = 0x02,
		PortHasMultipleCompanions = 0x04,
		PortConnectorIsTypeC = 0x08,
	}
}
