/*
 * Builds a multipart/form-data body in memory and posts it over HttpWebRequest with an
 * X-Reply-Token header, then reports the outcome through two static delegates.
 * MultipartFormDataPost picks a random boundary and GetMultipartFormData turns every parameter
 * into one byte array. PostForm writes that array synchronously and then waits for the response on
 * a callback thread. ReadCallback passes the response to _callback, or the caught exception to
 * _callback_exception. Both delegates must be assigned before a post starts, and because they are
 * static, every caller shares them and the last assignment wins.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.IO;

public static class FormUpload
{

	public delegate void WorkCompletedCallBack(HttpWebResponse result);
	public delegate void WorkExceptionCallBack(WebException exception);

	/// <summary>
	/// ReadCallback invokes this inside a using block, so the response is disposed as soon as the
	/// handler returns and its body must be read before then.
	/// </summary>
	public static WorkCompletedCallBack _callback ;
	public static WorkExceptionCallBack _callback_exception;


	private static readonly Encoding encoding = Encoding.UTF8;
	public static void MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters,string token)
	{
		// The N format gives 32 hex digits with no hyphens after the ten dashes, and a fresh GUID
		// per post makes it unlikely that the boundary text appears inside file bytes.
		string formDataBoundary = string.Format("----------{0:N}", Guid.NewGuid());
		string contentType = "multipart/form-data; boundary=" + formDataBoundary;

		byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

		PostForm(postUrl, userAgent, contentType, formData, token);
	}

	private static void PostForm(string postUrl, string userAgent, string contentType, byte[] formData, string token)
	{
		HttpWebRequest request = WebRequest.Create(postUrl) as HttpWebRequest;

		if (request == null)
		{
			// Reached when the URL scheme makes WebRequest.Create return some other request type,
			// such as one for a file: URI.
			throw new NullReferenceException("request is not a http request");
		}

		// Set up the request properties.
		request.Method = "POST";
		request.ContentType = contentType;
		request.UserAgent = userAgent;
		request.CookieContainer = new CookieContainer();
		request.ContentLength = formData.Length;
		request.Headers.Add("X-Reply-Token", token);

		// Send the form data to the request.
		using (Stream requestStream = request.GetRequestStream())
		{
			requestStream.Write(formData, 0, formData.Length);
			requestStream.Close();
		}
		// The caller blocks while the body is uploaded, and only the response is awaited
		// asynchronously. The request travels as AsyncState so that ReadCallback can end it.
		request.BeginGetResponse(new AsyncCallback(ReadCallback), request);
	}

	private static void ReadCallback(IAsyncResult asyncResult)
	{
		HttpWebRequest request_tmp = (HttpWebRequest)asyncResult.AsyncState;

		try
		{
			using (HttpWebResponse response = (HttpWebResponse)request_tmp.EndGetResponse(asyncResult))
			{
				_callback(response);
			}
		} catch(Exception e)
		{
			// This also catches exceptions thrown by _callback itself, and any exception that is
			// not a WebException is passed on as null.
			_callback_exception (e as WebException);
		}
	}

	/// <summary>
	/// A CRLF is written before every part except the first, and the footer's leading CRLF closes
	/// the last part. For text fields a=1 and b=2 the body is: --B, a header, a blank line, 1,
	/// CRLF, --B, a header, a blank line, 2, CRLF, --B--, CRLF.
	/// </summary>
	private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
	{
		Stream formDataStream = new System.IO.MemoryStream();
		bool needsCLRF = false;

		foreach (var param in postParameters)
		{
			if (needsCLRF)
				formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

			needsCLRF = true;

			// A null FileName falls back to the key and a null ContentType falls back to
			// application/octet-stream. The file bytes are copied raw, while any other value goes
			// through string.Format and UTF-8 encoding.
			if (param.Value is FileParameter)
			{
				FileParameter fileToUpload = (FileParameter)param.Value;

				// Add just the first part of this param, since we will write the file data directly to the Stream
				string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n",
					boundary,
					param.Key,
					fileToUpload.FileName ?? param.Key,
					fileToUpload.ContentType ?? "application/octet-stream");

				formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

				// Write the file data directly to the Stream, rather than serializing it to a string.
				formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
			}
			else
			{
				string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
					boundary,
					param.Key,
					param.Value);
				formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
			}
		}

		// Add the end of the request.  Start with a newline
		string footer = "\r\n--" + boundary + "--\r\n";
		formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

		// Dump the Stream into a byte[]
		formDataStream.Position = 0;
		byte[] formData = new byte[formDataStream.Length];
		formDataStream.Read(formData, 0, formData.Length);
		formDataStream.Close();

		return formData;
	}

	/// <summary>
	/// Holds one file part: raw bytes plus an optional name and MIME type. The shorter constructors
	/// pass null, and GetMultipartFormData replaces a null with its default.
	/// </summary>
	public class FileParameter
	{
		public byte[] File { get; set; }
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public FileParameter(byte[] file) : this(file, null) { }
		public FileParameter(byte[] file, string filename) : this(file, filename, null) { }
		public FileParameter(byte[] file, string filename, string contenttype)
		{
			File = file;
			FileName = filename;
			ContentType = contenttype;
		}
	}
}
