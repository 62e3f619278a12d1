// Stand-in for the query service at http://query.example/scripts/queryService.php, which can't be had here.
// A POST to /scripts/queryService.php is answered with the posted form field qry and one line break;
// any other request gets 404. It takes requests made through a proxy, whatever their host.
// Start: mono QueryService.exe PORT
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace QueryService
{
	public static class Server
	{
		static void Main(string[] args)
		{
			Start(int.Parse(args[0]));
			Console.WriteLine("Query service stand-in listening on port " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public static void Start(int iPort)
		{
			HttpListener objListener = new HttpListener();
			objListener.Prefixes.Add("http://*:" + iPort + "/");
			objListener.Start();
			new Thread(() => Serve(objListener)) { IsBackground = true }.Start();
		}

		static void Serve(HttpListener objListener)
		{
			while (true)
			{
				HttpListenerContext objContext = objListener.GetContext();
				HttpListenerResponse objResponse = objContext.Response;
				if (objContext.Request.HttpMethod == "POST" && objContext.Request.Url.AbsolutePath == "/scripts/queryService.php")
				{
					string strPostString = new StreamReader(objContext.Request.InputStream).ReadToEnd();
					byte[] AnswerBytes = Encoding.UTF8.GetBytes(HttpUtility.ParseQueryString(strPostString)["qry"] + "\n");
					objResponse.ContentType = "text/plain; charset=utf-8";
					objResponse.OutputStream.Write(AnswerBytes, 0, AnswerBytes.Length);
				}
				else
				{
					objResponse.StatusCode = 404;
				}
				objResponse.Close();
			}
		}
	}
}
