/*
 * Decides whether a device-tree node is the root of a device described in the XML catalog, and
 * finds the member nodes that fill slots. Matching walks a tree of elements: All and Any combine
 * their children, Self tests the node itself, and Child and Descendant test nodes below it. Each
 * test checks attributes for class, IDs, ACPI location path and target address. The first catalog
 * entry whose Matching element fits creates an IxdefenDevice for that node. Unknown element,
 * attribute or class names throw ArgumentException, which TryProcessDevice catches.
 */
using IXDEFEN.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace IXDEFEN.DaldeNor
{
    internal static class DeviceRecognizer
    {
        /// <summary>
        /// A slot's top-level element may only be Child or Descendant. The result is the matching
        /// node or null, found by attribute checks alone, with no nested elements evaluated and no
        /// instance IDs recorded.
        /// </summary>
        public static IDevice TryFind(IDevice device, XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Child":
                    return TryFindChildDevice(device, element, null);
                case "Descendant":
                    return TryFindDescendentDevice(device, element, null);
                default:
                    throw new ArgumentException("Unknown element: " + element.Name.LocalName);
            }
        }

        public static bool TryRecognize(IxdefenDeviceProvider ixdefenDeviceProvider, IDevice device, out IxdefenDevice ixdefenDevice)
        {
            // Only direct children of the catalog root named IxdefenDevice are candidates, tried
            // in document order.
            var deviceElements = from e in ixdefenDeviceProvider.DeviceDefinitions.Catalog.Root.Elements()
                                 where e.Name.LocalName == "IxdefenDevice"
                                 select e;

            foreach (XElement deviceElement in deviceElements)
            {
                // A fresh set for each entry, so IDs recorded while a failed entry was tried do
                // not carry over.
                var recognizedInstanceIds = new HashSet<string>();

                // Single needs Matching to have exactly one child element. A missing Matching
                // element, or zero or several children, throws rather than moving on to the next
                // entry.
                var matchingRootElement = deviceElement.Element("Matching").Elements().Single();
                if (DoesMatch(device, matchingRootElement, recognizedInstanceIds))
                {
                    ixdefenDevice = new IxdefenDevice(ixdefenDeviceProvider, deviceElement, device);
                    return true;
                }
            }

            ixdefenDevice = null;
            return false;
        }

        private static bool DoesMatch(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            // The device argument is the node under test: All and Any apply all their children to
            // that same node, while Child and Descendant move the test down the tree.
            switch (element.Name.LocalName)
            {
                case "All":
                    return DoesMatchAll(device, element.Elements(), recognizedInstanceIDs);
                case "Any":
                    return DoesMatchAny(device, element.Elements(), recognizedInstanceIDs);
                case "Self":
                    return DoesMatchSelf(device, element, recognizedInstanceIDs);
                case "Child":
                    return DoesMatchChildDevice(device, element, recognizedInstanceIDs);
                case "Descendant":
                    return DoesMatchDescendantDevice(device, element, recognizedInstanceIDs);
                default:
                    throw new ArgumentException("Unknown element: " + element.Name.LocalName);
            }
        }

        private static bool DoesMatchDescendantDevice(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            // The descendant must pass the attribute checks, with ACPI paths taken relative to the
            // starting node; elements nested under a Descendant are not evaluated here.
            return device.HasDescendent(
                descendant => DoesMatchDevice(descendant, element, recognizedInstanceIDs, relativeDevice: device));
        }

        private static bool DoesMatchSelf(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            // Attributes are checked on the node itself, with paths relative to its parent, and
            // then every nested element must match the same node.
            return DoesMatchDevice(device, element, recognizedInstanceIDs) && DoesMatchAllChildElements(device, element, recognizedInstanceIDs);
        }

        private static bool DoesMatchChildDevice(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            // A child passes only if its own attributes match and every nested element matches
            // with that child as the new subject, so conditions can chain down several levels.
            return device.Children.Any(childDevice =>
                DoesMatchDevice(childDevice, element, recognizedInstanceIDs, relativeDevice: device) &&
                DoesMatchAllChildElements(childDevice, element, recognizedInstanceIDs));
        }

        private static IDevice TryFindChildDevice(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            return device.Child(child => DoesMatchDevice(child, element, recognizedInstanceIDs, relativeDevice: device));
        }

        private static IDevice TryFindDescendentDevice(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            return device.Descendent(
                child => DoesMatchDevice(child, element, recognizedInstanceIDs, relativeDevice: device));
        }

        private static bool DoesMatchAllChildElements(IDevice device, XElement element, HashSet<string> recognizedInstanceIDs)
        {
            // An element with no nested elements matches vacuously, because All over an empty
            // sequence is true.
            return element.Elements().All(childElement => DoesMatch(device, childElement, recognizedInstanceIDs));
        }

        private static bool DoesMatchAny(IDevice device, IEnumerable<XElement> elements, HashSet<string> recognizedInstanceIDs)
        {
            // Any over an empty sequence is false, so an empty Any element never matches.
            return elements.Any((childElement) => DoesMatch(device, childElement, recognizedInstanceIDs));
        }

        private static bool DoesMatchAll(IDevice device, IEnumerable<XElement> elements, HashSet<string> recognizedInstanceIDs)
        {
            return elements.All(childElement => DoesMatch(device, childElement, recognizedInstanceIDs));
        }

        private static bool DoesMatchDevice(IDevice device, XElement deviceElement, HashSet<string> recognizedInstanceIDs, IDevice relativeDevice = null)
        {
            // Each attribute is a required condition, and checking stops at the first one that
            // fails; an element with no attributes accepts any node.
            foreach (var attribute in deviceElement.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "Class":
                        if (!DoesMatchClass(device, attribute.Value))
                            return false;

                        break;
                    case "VendorID":
                        // Uses ordinal, case-sensitive string comparison, so IDs in the XML must
                        // match the reported form exactly.
                        if (attribute.Value != device.VendorID)
                            return false;

                        break;
                    case "ProductID":
                        if (attribute.Value != device.ProductID)
                            return false;

                        break;
                    case "SubsystemID":
                        if (attribute.Value != device.SubsystemID)
                            return false;

                        break;
                    case "ACPIPath":
                        // Without an explicit relative node, the pattern is tested against what
                        // the node's location path adds beyond its parent's.
                        if (!DoesMatchACPIPath(attribute.Value, device, relativeDevice ?? device.Parent))
                            return false;

                        break;
                    case "ParentACPIPath":
                        // Tests the parent's path instead, relative to the grandparent unless a
                        // relative node was given.
                        if (!DoesMatchACPIPath(attribute.Value, device.Parent, relativeDevice ?? device.Parent.Parent))
                            return false;

                        break;
                    case "Target":
                        if (!DoesMatchTarget(device, TargetAddress.ParseXmlValue(attribute.Value)))
                            return false;

                        break;
                    default:
                        throw new ArgumentException("Unknown attribute: " + attribute.Name.LocalName);
                }
            }

            // IDs are recorded only after every attribute has passed, and only when a set was
            // passed in; the Find paths pass null.
            if (recognizedInstanceIDs != null)
                recognizedInstanceIDs.Add(device.InstanceID);
            return true;
        }

        private static bool DoesMatchTarget(IDevice device, TargetAddress requiredValue)
        {
            // A node without a location-info property never matches a Target.
            if (!device.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_LocationInfo, out string locationInfo))
                return false;

            // Both sides are parsed into TargetAddress, so the comparison is between parsed
            // values, not raw strings.
            var target = TargetAddress.ParsePropertyValue(locationInfo);
            return target.Equals(requiredValue);
        }

        private static bool DoesMatchClass(IDevice device, string classValue)
        {
            // StorageController accepts two setup classes, SCSI adapter and hard-disk controller;
            // a node with no class compares as Guid.Empty and matches none of them.
            switch (classValue)
            {
                case "System":
                    return (device.Class?.ClassGuid ?? Guid.Empty).Equals(DeviceClasses.GUID_DEVCLASS_SYSTEM);
                case "StorageController":
                    return (device.Class?.ClassGuid ?? Guid.Empty).Equals(DeviceClasses.GUID_DEVCLASS_SCSIADAPTER) ||
                        (device.Class?.ClassGuid ?? Guid.Empty).Equals(DeviceClasses.GUID_DEVCLASS_HDC);
                case "Disk":
                    return (device.Class?.ClassGuid ?? Guid.Empty).Equals(DeviceClasses.GUID_DEVCLASS_DISKDRIVE);
                case "USB":
                    return (device.Class?.ClassGuid ?? Guid.Empty).Equals(DeviceClasses.GUID_DEVCLASS_USB);
                default:
                    throw new ArgumentException("Unknown class: " + classValue);
            }
        }

        private static bool DoesMatchIsInLocalMachineContainer(IDevice device, bool requiredValue)
        {
            return device.Properties.GetValue<bool>(PropertyKeys.DEVPKEY_Device_InLocalMachineContainer, true) == requiredValue;
        }

        private static bool DoesMatchACPIPath(string pattern, IDevice device, IDevice relativeDevice)
        {
            // Either node may report several location paths, and any pair is enough. For example,
            // relative path A and node path A#B leave the suffix #B to be tested against the
            // pattern.
            var relativeLocationPaths = relativeDevice.Properties.GetValue<string[]>(PropertyKeys.DEVPKEY_Device_LocationPaths);
            var locationPaths = device.Properties.GetValue<string[]>(PropertyKeys.DEVPKEY_Device_LocationPaths);

            if (relativeLocationPaths == null || locationPaths == null)
                return false;

            // Regex.IsMatch is unanchored, so the pattern may match anywhere in the suffix unless
            // it carries its own ^ or $.
            var regex = new Regex(pattern);
            foreach (var relativeLocationPath in relativeLocationPaths)
            {
                foreach (var locationPath in locationPaths)
                {
                    if (locationPath.StartsWith(relativeLocationPath))
                    {
                        var suffix = locationPath.Substring(relativeLocationPath.Length);
                        if (regex.IsMatch(suffix))
                            return true;
                    }
                }
            }

            return false;
        }

        private static bool DoesMatchAny(string pattern, IEnumerable<string> values)
        {
            var regex = new Regex(pattern);
            return values.Any(hardwareID => regex.IsMatch(hardwareID));
        }
    }
}
