/*
 * Supplies device definitions, always from this assembly's embedded resources.
 */
namespace IXDEFEN.DaldeNor
{
    internal static class DefinitionsFile
    {
        public static IDefinitionsFile Open() => new ResourceDefinitionsFile();
    }
}
