/*
 * Sends URL-encoded form POST requests over HTTP for COM clients and returns either the response
 * body or a text that starts with "ERROR:", instead of throwing. fktWebQuery wraps a query in a
 * "qry" field and posts it to a fixed endpoint, while fktWebPost posts a caller-built body to a
 * caller-given URL. Both follow the same steps: encode the body as ASCII bytes, set the request
 * headers and length, write the body, read the response as UTF-8, then turn the status code or any
 * exception into the returned string. Callers must check for the "ERROR:" prefix to tell a failure
 * from an answer.
 */
using System;
using System.Net;
using System.Text;
using Microsoft.VisualBasic;
using System.Runtime.InteropServices;

namespace PMWebUpdate
{
	
	
	/// <summary>
	/// The three GUID constants fix the COM identity of the class, its dispatch interface and its
	/// events, so registered clients keep finding it only while these values stay the same.
	/// </summary>
	[Guid(WebServices.ClassId), ClassInterface(ClassInterfaceType.None), ComClass(WebServices.ClassId, WebServices.InterfaceId, WebServices.EventsId)]
	public class WebServices : WebServices._WebServices
	{
		
		#region "COM GUIDs"
		public const string ClassId = "b47a769d-d1e5-41ab-8dda-c5fb4d664fa5";
		public const string InterfaceId = "6d53a229-b4ea-4a8e-8399-ab5db7ec3e59";
		public const string EventsId = "d61bf6fb-019e-45c9-9ad8-18094218bb41";
		#endregion

		// A creatable COM class needs a public constructor without parameters.
		public WebServices()
		{
		}

		/// <summary>
		/// Returns the server's answer minus its last character, or an "ERROR:" text when sending,
		/// status or reading fails.
		/// </summary>
		public string fktWebQuery(string strQueryString)
		{
			string result = "";
			HttpWebRequest objRequest = null;
			HttpWebResponse objResponse = null;
			int iStatusCode;
			string strURL;
			string strPostString;
			bool fAllowAutoRedirect = true;
			// Infinite means the request and the response wait without any time limit, so an
			// unresponsive server blocks the calling thread.
			int iTimeOut = System.Threading.Timeout.Infinite;
			
			strURL = "http://query.example/scripts/queryService.php";
			// UrlEncode produces only ASCII characters (a space becomes "+"), so the ASCII
			// encoding below loses nothing from the query.
			strPostString = "qry=" + WebUtility.UrlEncode(strQueryString);
			
			ASCIIEncoding objEncoding = new ASCIIEncoding();
			byte[] PostDataBytes = objEncoding.GetBytes(strPostString);

			
			try
			{
				objRequest = (HttpWebRequest) WebRequest.Create(strURL); //initialize the objRequest object
				objRequest.Method = "POST";
				objRequest.Accept = "*/*";
				objRequest.AllowAutoRedirect = fAllowAutoRedirect;
				objRequest.Timeout = iTimeOut;
				objRequest.ContentType = "application/x-www-form-urlencoded";
				// The length must equal the bytes written to the request stream, or the request is
				// not sent correctly.
				objRequest.ContentLength = PostDataBytes.Length;

				System.IO.Stream RequestStream = objRequest.GetRequestStream();

				RequestStream.Write(PostDataBytes, 0, PostDataBytes.Length);
				RequestStream.Close();

				try
				{
					objResponse = (HttpWebResponse) objRequest.GetResponse();
					iStatusCode = (int) objResponse.StatusCode;  //response.StatusCode returns an enum with Int values that correspond to HTTP error codes (200 = OK, etc.)
					switch (iStatusCode)
					{
					    case (int) System.Net.HttpStatusCode.OK:
						    {
							    //retrieve the response stream
							    System.IO.Stream respStream = objResponse.GetResponseStream();
							    var respEnc = System.Text.Encoding.UTF8;
							    string strResp = new System.IO.StreamReader(respStream, respEnc).ReadToEnd();

							    // The answer's final character is dropped: "OK\n" (length 3)
							    // becomes "OK". An answer of zero or one character is reported as
							    // empty.
							    if (Strings.Len(strResp) > 1)
							    {
								    //remove the last character from the end of the string
								    result = Strings.Left(strResp, Strings.Len(strResp) - 1);
							    }
							    else
							    {
								    result = "ERROR: Empty answer.";
							    }

						    }
						    break;
					    case (int) System.Net.HttpStatusCode.MovedPermanently:
					    case (int) System.Net.HttpStatusCode.Found:
						    {
							    //The new location is specified by the Location headers
							    result = string.Format("ERROR: Unable to read response content. URL has moved. StatusCode={0}.", iStatusCode);
						    }

						    break;
					    case (int) System.Net.HttpStatusCode.NotFound:
						    {
							    result = string.Format("ERROR: Unable to read response content. URL not found. StatusCode={0}.", iStatusCode);
						    }

						    break;

						default:
						    {
							    //no other errors can really be handled from the retProcess perspective...unknown error
							    result = string.Format("ERROR: Unable to read response content. StatusCode={0}.", iStatusCode);
						    }
						    break;
					}
				}
				catch (WebException ex)
				{ // This stuff will only get thrown once Response closed or released...whatever might be the case..
					//and there's nothing we can do with it because iStatusCode is not set..
					result = "ERROR: Unable to execute URL (1).\r" + ex.Message;
				}
				finally
				{
					// objResponse stays null when GetResponse threw. Closing it otherwise frees
					// the underlying connection for later requests.
					if (objResponse != null)
					{
						objResponse.Close();
					}
				}
			}
			catch (Exception)
			{ //This is here to
				//catch the first web-Request error  when the object is initialized....this is the error
				//that occurs when the request cannot be sent to the server.
				result = "ERROR: Unable to execute URL (2).";
			}





			return result;
		}

		/// <summary>
		/// The caller must pass an already form-encoded body, because ASCIIEncoding turns any
		/// non-ASCII character into "?". A null body throws to the caller, since it is encoded
		/// before the try block. A null or malformed URL is caught by the outer handler and returns
		/// "ERROR: Unable to execute URL.".
		/// </summary>
		public string fktWebPost(string strPostString, string strURL)
		{
			string result = "";
			HttpWebRequest objRequest = null;
			HttpWebResponse objResponse = null;
			int iStatusCode;
			bool fAllowAutoRedirect = true;
			int iTimeOut = System.Threading.Timeout.Infinite;

			ASCIIEncoding objEncoding = new ASCIIEncoding();
			byte[] PostDataBytes = objEncoding.GetBytes(strPostString);


			try
			{
				objRequest = (HttpWebRequest) WebRequest.Create(strURL); //initialize the objRequest object
				objRequest.Method = "POST";
				objRequest.Accept = "*/*";
				objRequest.AllowAutoRedirect = fAllowAutoRedirect;
				objRequest.Timeout = iTimeOut;
				objRequest.ContentType = "application/x-www-form-urlencoded";
				objRequest.ContentLength = PostDataBytes.Length;

				System.IO.Stream RequestStream = objRequest.GetRequestStream();

				RequestStream.Write(PostDataBytes, 0, PostDataBytes.Length);
				RequestStream.Close();

				try
				{
					objResponse = (HttpWebResponse) objRequest.GetResponse();
					iStatusCode = (int) objResponse.StatusCode;  //response.StatusCode returns an enum with Int values that correspond to HTTP error codes (200 = OK, etc.)
					switch (iStatusCode)
					{
					    case (int) System.Net.HttpStatusCode.OK:
						    {
							    //retrieve the response stream
							    System.IO.Stream respStream = objResponse.GetResponseStream();
							    var respEnc = System.Text.Encoding.UTF8;
							    string strResp = new System.IO.StreamReader(respStream, respEnc).ReadToEnd();

							    // Same trimming as in fktWebQuery: a body of length 0 or 1 gives
							    // "ERROR: Empty answer.".
							    if (Strings.Len(strResp) > 1)
							    {
								    //remove the last character from the end of the string
								    result = Strings.Left(strResp, Strings.Len(strResp) - 1);
							    }
							    else
							    {
								    result = "ERROR: Empty answer.";
							    }

						    }
						    break;
					    case (int) System.Net.HttpStatusCode.MovedPermanently:
					    case (int) System.Net.HttpStatusCode.Found:
						    {
							    //The new location is specified by the Location headers
							    result = string.Format("ERROR: Unable to read response content. URL has moved. StatusCode={0}.", iStatusCode);
						    }

						    break;
					    case (int) System.Net.HttpStatusCode.NotFound:
						    {
							    result = string.Format("ERROR: Unable to read response content. URL not found. StatusCode={0}.", iStatusCode);
						    }

						    break;

						default:
						    {
							    //no other errors can really be handled from the retProcess perspective...unknown error
							    result = string.Format("ERROR: Unable to read response content. StatusCode={0}.", iStatusCode);
						    }
						    break;
					}
				}
				catch (WebException)
				{ // This stuff will only get thrown once Response closed or released...whatever might be the case..
					//and there's nothing we can do with it because iStatusCode is not set..
					result = "ERROR: Unable to execute URL.";
				}
				finally
				{
					// Runs on success and on WebException alike, so the response is closed
					// whichever status branch was taken.
					if (objResponse != null)
					{
						objResponse.Close();
					}
				}
			}
			catch (Exception)
			{ //This is here to
				//catch the first web-Request error  when the object is initialized....this is the error
				//that occurs when the request cannot be sent to the server.
				result = "ERROR: Unable to execute URL.";
			}




			return result;
		}
		[Guid(WebServices.InterfaceId), ComVisible(true)]
		public interface _WebServices
		{

			/// <summary>
			/// Late-bound COM callers may bind by these dispatch ids, so they must not change or be
			/// reused for other methods.
			/// </summary>
			[DispId(1)]
			string fktWebQuery(string strQueryString);

			[DispId(2)]
			string fktWebPost(string strPostString, string strURL);
		}
	}
}
