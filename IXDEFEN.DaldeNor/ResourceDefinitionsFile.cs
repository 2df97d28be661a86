/*
 * Opens definition files embedded in this assembly by mapping a slash-separated name onto a dotted
 * manifest resource name under a fixed root.
 */
using IXDEFEN.Core;
using System.IO;
using System.Reflection;

namespace IXDEFEN.DaldeNor
{
    internal class ResourceDefinitionsFile : Disposable, IDefinitionsFile
    {
        private const string _resourceRootPath = "IXDEFEN.DaldeNor.Resources.DeviceDefinitions";

        public ResourceDefinitionsFile()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        public Stream OpenStream(string name)
        {
            // For example, Icons/a.png becomes the root followed by .Icons.a.png.
            name = $"{_resourceRootPath}.{name.Replace('/', '.')}";
            // GetManifestResourceStream returns null when no resource has that name.
            return typeof(ResourceDefinitionsFile).Assembly.GetManifestResourceStream(name);
        }
    }
}
