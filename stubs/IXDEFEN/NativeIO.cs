// Stand-in for the maker's IXDEFEN.NativeIO library: device handles, IOCTL codes and unmanaged buffers.
// A "device" is a disk of the machine file, opened by its interface's path; the IOCTLs that the program
// sends are served on that disk's state with the Windows structures' layouts, and SETs are written back.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using IXDEFEN.Devices;

namespace IXDEFEN.NativeIO
{
	public static class FILE
	{
		public const int FILE_ANY_ACCESS = 0;
		public const int FILE_READ_ACCESS = 1;
		public const int FILE_WRITE_ACCESS = 2;
		public const int ANY_ACCESS = FILE_ANY_ACCESS;
	}

	public static class FILE_DEVICE
	{
		public const int FILE_DEVICE_DISK = 0x07;
		public const int FILE_DEVICE_MASS_STORAGE = 0x2d;
		public const int USB = 0x22;
	}

	public static class METHOD
	{
		public const int METHOD_BUFFERED = 0;
		public const int BUFFERED = METHOD_BUFFERED;
	}

	public static class Ioctl
	{
		public static int CTL_CODE(int deviceType, int function, int method, int access) =>
			(deviceType << 16) | (access << 14) | (function << 2) | method;
	}

	public sealed class HGlobal : IDisposable
	{
		private HGlobal(int size)
		{
			Size = size;
			Pointer = Marshal.AllocHGlobal(size);
		}

		public int Size { get; }
		public IntPtr Pointer { get; private set; }

		public static HGlobal Alloc(int size) => new HGlobal(size);

		public T PtrToStructure<T>() => Marshal.PtrToStructure<T>(Pointer);

		public void StructureToPtr<T>(T structure) => Marshal.StructureToPtr(structure, Pointer, false);

		public void Dispose()
		{
			Marshal.FreeHGlobal(Pointer);
			Pointer = IntPtr.Zero;
		}
	}

	public sealed class NativeFile : IDisposable
	{
		private static readonly int GET_HOTPLUG_INFO = Ioctl.CTL_CODE(FILE_DEVICE.FILE_DEVICE_MASS_STORAGE, 0x0305, METHOD.METHOD_BUFFERED, FILE.FILE_ANY_ACCESS);
		private static readonly int SET_HOTPLUG_INFO = Ioctl.CTL_CODE(FILE_DEVICE.FILE_DEVICE_MASS_STORAGE, 0x0306, METHOD.METHOD_BUFFERED, FILE.FILE_READ_ACCESS | FILE.FILE_WRITE_ACCESS);
		private static readonly int GET_CACHE_INFORMATION = Ioctl.CTL_CODE(FILE_DEVICE.FILE_DEVICE_DISK, 0x35, METHOD.METHOD_BUFFERED, FILE.FILE_READ_ACCESS);
		private static readonly int SET_CACHE_INFORMATION = Ioctl.CTL_CODE(FILE_DEVICE.FILE_DEVICE_DISK, 0x36, METHOD.METHOD_BUFFERED, FILE.FILE_READ_ACCESS | FILE.FILE_WRITE_ACCESS);

		// Byte offsets of the fields served, in STORAGE_HOTPLUG_INFO and DISK_CACHE_INFORMATION.
		private static readonly (int Offset, string Attribute)[] HotplugFields = { (4, "MediaRemovable"), (5, "MediaHotplug"), (6, "DeviceHotplug"), (7, "WriteCacheEnableOverride") };
		private static readonly (int Offset, string Attribute)[] CacheFields = { (0, "ParametersSavable"), (1, "ReadCacheEnabled"), (2, "WriteCacheEnabled") };

		private readonly MachineFile _file;
		private readonly string _path;

		[Flags]
		public enum DeviceAccessFlags
		{
			None = 0,
			ReadAttributes = 0x80,
			SetProperties = 0x100,
		}

		private NativeFile(MachineFile file, string path)
		{
			_file = file;
			_path = path;
		}

		/// <summary>
		/// The access flags are ignored here. With Windows, the I/O manager refuses an IOCTL whose
		/// code asks for read or write access that the handle was not opened with, which never
		/// happens in this stub.
		/// </summary>
		public static NativeFile OpenDevice(string path, DeviceAccessFlags accessFlags)
		{
			var file = MachineFile.FromEnvironment();
			if (FindDisk(file.Root, path) == null)
				throw new Win32Exception(2, $"The system cannot find the device {path}.");
			return new NativeFile(file, path);
		}

		private static XElement FindDisk(XElement root, string path) => MachineFile.FindInterface(root, path)?.Parent.Element("Disk");

		public void DeviceIoControl(int ioControlCode, HGlobal input = null, HGlobal output = null)
		{
			if (ioControlCode == GET_HOTPLUG_INFO)
			{
				Get(output, HotplugFields);
				Marshal.WriteInt32(output.Pointer, output.Size);
			}
			else if (ioControlCode == SET_HOTPLUG_INFO)
				Set(input, HotplugFields);
			else if (ioControlCode == GET_CACHE_INFORMATION)
				Get(output, CacheFields);
			else if (ioControlCode == SET_CACHE_INFORMATION)
				Set(input, CacheFields);
			else
				throw new Win32Exception(1);
		}

		/// <summary>
		/// Only the listed flag bytes are set and every other byte reads as zero here, including
		/// DISK_CACHE_INFORMATION's retention priorities and prefetch values, which a real disk
		/// reports. A buffer smaller than the structure is not refused as Windows refuses it.
		/// </summary>
		private void Get(HGlobal output, (int Offset, string Attribute)[] fields)
		{
			var disk = FindDisk(_file.Root, _path) ?? throw new Win32Exception(2);
			for (var i = 0; i < output.Size; i++)
				Marshal.WriteByte(output.Pointer, i, 0);
			foreach (var field in fields)
				Marshal.WriteByte(output.Pointer, field.Offset, (byte)((bool?)disk.Attribute(field.Attribute) == true ? 1 : 0));
		}

		private void Set(HGlobal input, (int Offset, string Attribute)[] fields)
		{
			_file.Change(root =>
			{
				var disk = FindDisk(root, _path) ?? throw new Win32Exception(2);
				foreach (var field in fields)
				{
					var value = Marshal.ReadByte(input.Pointer, field.Offset) != 0;
					if (value != ((bool?)disk.Attribute(field.Attribute) == true))
						disk.SetAttributeValue(field.Attribute, value ? "true" : "false");
				}
			});
		}

		public void Dispose()
		{
		}
	}
}
