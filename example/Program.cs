// Does a COM client's part: creates PMWebUpdate.WebServices and calls it through its COM interface.
// mono Example.exe QUERY         calls fktWebQuery(QUERY)
// mono Example.exe DATA URL      calls fktWebPost(DATA, URL)
using System;
using PMWebUpdate;

namespace Example
{
	static class Program
	{
		static int Main(string[] args)
		{
			// The variable has the interface type WebServices._WebServices, so both calls go
			// through that interface, as a COM client's would.
			WebServices._WebServices objWebServices = new WebServices();
			if (args.Length == 1)
			{
				Console.WriteLine(objWebServices.fktWebQuery(args[0]));
			}
			else if (args.Length == 2)
			{
				Console.WriteLine(objWebServices.fktWebPost(args[0], args[1]));
			}
			else
			{
				// Any other argument count prints usage to standard error and exits with 1.
				Console.Error.WriteLine("usage: Example.exe QUERY | Example.exe DATA URL");
				return 1;
			}
			return 0;
		}
	}
}
