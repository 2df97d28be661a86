// Stand-in for the maker's IXDEFEN.Core library: the disposal pattern and the startable contract.
using System;

namespace IXDEFEN.Core
{
	public abstract class Disposable : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected abstract void Dispose(bool disposing);
	}

	public interface IStartable
	{
		void Start();
	}
}
