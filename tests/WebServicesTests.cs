using System.Net;
using System.Net.Sockets;
using PMWebUpdate;
using Xunit;

namespace PMWebUpdate.Tests
{
	// Calls WebServices as a COM client does, through its interface. The address written in
	// fktWebQuery stays as it is: the proxy setting sends every request to the query stand-in here.
	public class WebServicesTests
	{
		static readonly int iServicePort = StartQueryService();
		const string strServiceURL = "http://query.example/scripts/queryService.php";

		static int StartQueryService()
		{
			int iPort = FreePort();
			QueryService.Server.Start(iPort);
			return iPort;
		}

		static int FreePort()
		{
			// Port 0 lets the system pick an unused port, and stopping the listener leaves that
			// port free for the next bind.
			TcpListener objListener = new TcpListener(IPAddress.Loopback, 0);
			objListener.Start();
			int iPort = ((IPEndPoint) objListener.LocalEndpoint).Port;
			objListener.Stop();
			return iPort;
		}

		static WebServices._WebServices Through(int iProxyPort)
		{
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + iProxyPort);
			return new WebServices();
		}

		[Fact]
		public void fktWebQuery_returns_the_answer_less_its_last_character()
		{
			Assert.Equal("SELECT 1", Through(iServicePort).fktWebQuery("SELECT 1"));
			// The ampersand, equals sign, plus, percent sign and non-ASCII letter must all come
			// back as one form field.
			Assert.Equal("a&b=c + 5% Müller", Through(iServicePort).fktWebQuery("a&b=c + 5% Müller"));
		}

		[Fact]
		public void fktWebPost_returns_the_answer_less_its_last_character()
		{
			Assert.Equal("abc", Through(iServicePort).fktWebPost("qry=abc", strServiceURL));
		}

		[Fact]
		public void An_answer_of_no_more_than_its_line_break_is_an_error()
		{
			Assert.Equal("ERROR: Empty answer.", Through(iServicePort).fktWebQuery(""));
		}

		[Fact]
		public void Failed_requests_come_back_as_error_text()
		{
			Assert.Equal("ERROR: Unable to execute URL.", Through(iServicePort).fktWebPost("qry=abc", "http://query.example/scripts/other.php"));
			Assert.Equal("ERROR: Unable to execute URL (2).", Through(FreePort()).fktWebQuery("SELECT 1"));
		}
	}
}
