using System;

namespace IXDEFEN.DaldeNor
{
	public class IxdefenDeviceEventArgs : EventArgs
	{
		internal IxdefenDeviceEventArgs(IIxdefenDevice device)
		{
			Device = device;
		}



		public IIxdefenDevice Device { get; }
	}
}
