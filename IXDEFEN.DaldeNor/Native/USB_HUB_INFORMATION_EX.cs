/*
 * Hub information: the hub type, the highest port number, and the descriptor union, read according
 * to that type.
 */
namespace DaldeNor.Native
{
	struct USB_HUB_INFORMATION_EX
	{
		public USB_HUB_TYPE HubType;

		public short HighestPortNumber;

		public USB_HUB_DESCRIPTOR_UNION Descriptor;
	};
}
