/*
 * Loads the embedded Definitions.xml catalog once, at construction, and keeps it in memory as an
 * XDocument for device recognition; disposing releases the definitions file.
 */
using IXDEFEN.Core;
using System.Xml.Linq;

namespace IXDEFEN.DaldeNor
{
    internal class DeviceDefinitions : Disposable
    {
        private readonly IDefinitionsFile _definitionsFile;

        private readonly object _lock = new object();

        public DeviceDefinitions()
        {
            _definitionsFile = DefinitionsFile.Open();

            using (var stream = _definitionsFile.OpenStream("Definitions.xml"))
                this.Catalog = XDocument.Load(stream);
        }

        protected override void Dispose(bool disposing)
        {
            _definitionsFile.Dispose();
        }

        public XDocument Catalog { get; }
    }
}
