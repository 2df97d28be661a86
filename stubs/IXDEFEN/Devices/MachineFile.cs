// Stand-in for Windows' device tree: the machine file named by IXDEFEN_DEVICES (see stubs/devices.xml).
// Every read sees the file as it is now; every change is written back at once, so processes share it.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace IXDEFEN.Devices
{
	internal class MachineFile
	{
		private static readonly object Changes = new object();
		private string _text;
		private XDocument _document;

		public MachineFile(string path)
		{
			Path = path ?? throw new InvalidOperationException("IXDEFEN_DEVICES names no machine file.");
		}

		public string Path { get; }

		public static MachineFile FromEnvironment() => new MachineFile(Environment.GetEnvironmentVariable("IXDEFEN_DEVICES"));

		public XElement Root
		{
			get
			{
				lock (this)
				{
					var text = ReadText();
					if (text != _text)
					{
						_document = XDocument.Parse(text);
						_text = text;
					}
					return _document.Root;
				}
			}
		}

		public void Change(Action<XElement> change)
		{
			// One change at a time in this process, each on the file as it is now.
			lock (Changes)
			lock (this)
			{
				change(Root);
				var temp = Path + "." + Guid.NewGuid().ToString("N");
				_document.Save(temp);
				File.Replace(temp, Path, null);
				_text = ReadText();
			}
		}

		public XElement FindDevice(string instanceID) => FindDevice(Root, instanceID);

		public static XElement FindDevice(XElement root, string instanceID) => root.Descendants("Device")
			.FirstOrDefault(e => string.Equals((string)e.Attribute("InstanceID"), instanceID, StringComparison.OrdinalIgnoreCase));

		public static XElement FindInterface(XElement root, string filePath) => root.Descendants("Interface")
			.FirstOrDefault(e => string.Equals((string)e.Attribute("Path"), filePath, StringComparison.OrdinalIgnoreCase));

		public static Guid ParseGuid(string value) =>
			Guid.TryParse(value, out var guid) ? guid
			: (Guid)(typeof(DeviceClasses).GetField(value) ?? typeof(DeviceInterfaceClasses).GetField(value)).GetValue(null);

		/// <summary>Whether a device's or an interface's element names the class given.</summary>
		public static bool IsOfClass(XElement element, Guid classGuid) =>
			element.Attribute("Class") != null && ParseGuid((string)element.Attribute("Class")) == classGuid;

		private string ReadText()
		{
			for (var attempt = 0; ; attempt++)
			{
				try
				{
					return File.ReadAllText(Path);
				}
				catch (IOException) when (attempt < 20)
				{
					Thread.Sleep(50);
				}
			}
		}
	}
}
