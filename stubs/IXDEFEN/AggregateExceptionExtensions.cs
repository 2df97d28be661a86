// Stand-in for the maker's IXDEFEN library: unwrapping task exceptions.
using System;

namespace IXDEFEN
{
	public static class AggregateExceptionExtensions
	{
		/// <summary>The exception behind an aggregate: its single inner exception, however deeply nested.</summary>
		public static Exception Unwrap(this AggregateException exception)
		{
			var flattened = exception.Flatten();
			return flattened.InnerExceptions.Count == 1 ? flattened.InnerExceptions[0] : flattened;
		}
	}
}
