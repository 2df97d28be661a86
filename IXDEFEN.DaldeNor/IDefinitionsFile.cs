/*
 * Gives access to named streams from a definitions source that must be disposed.
 */
using IXDEFEN.Core;
using System;
using System.IO;

namespace IXDEFEN.DaldeNor
{
	interface IDefinitionsFile : IDisposable
	{
		Stream OpenStream(string name);
	}
}
