using System.Collections.Generic;

namespace IXDEFEN.DaldeNor
{
	/// <summary>
	/// Enumerates IIxdefenDevice items and adds no members beyond IEnumerable.
	/// </summary>
	public interface IDaldeNorCollection : IEnumerable<IIxdefenDevice>
	{
	}
}
