using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace FenviRex
{
  /// <summary>
  /// An HTTP upload using multipart/form-data via the WebClient class.
  /// </summary>
  public class HTTPUpload
  {
    private readonly string URL;
    private readonly NameValuePart _params = new NameValuePart();
    private readonly ICollection<FilePart> _files = new List<FilePart>();

    /// <summary>
    /// Creates a new multipart HTTP upload form for the given URL.
    /// </summary>
    /// <param name="url">the URL to upload to</param>
    public HTTPUpload( string url )
    {
      URL = url;
    }

    /// <summary>
    /// Adds a name-value pair part to the upload.
    /// </summary>
    /// <param name="name">the name</param>
    /// <param name="value">the value</param>
    public void Add (string name, string value)
    {
      _params.Add(name,value);
    }

    /// <summary>
    /// Adds a file to the upload.
    /// </summary>
    /// <param name="name">the name of the file field</param>
    /// <param name="contentType">the content-type</param>
    /// <param name="fileName">the file name of the file field part</param>
    /// <param name="data">the file data to transmit</param>
    public void AddFile( string name, string contentType, string fileName, byte[] data )
    {
      FilePart fp = new FilePart( name, contentType, data, fileName );
      _files.Add(fp);
    }

    /// <summary>
    /// Sends the upload to the server.
    /// </summary>
    public void Send()
    {
      // create the WebClient with the appropriate headers
      var sBoundary = Environment.TickCount.ToString("X");
      // The boundary is the tick count in hex and is shared by every part of this upload.
      var wc = new WebClient();
      wc.Headers.Add( HttpRequestHeader.ContentType, "multipart/form-data; boundary=" + sBoundary );

      // create the complete stream of the form part
      var ms = new MemoryStream();
      // The boundary must be set before CopyTo, because it is written into the part header.
      _params.Boundary = sBoundary;
      _params.CopyTo( ms );
      // The name-value part is always written first, followed by the files in the order they were
      // added.
      foreach ( var f in _files ) { f.Boundary = sBoundary; f.CopyTo( ms ); }

      // write the end marker
      {
        var sb = new StringBuilder("--");
        sb.Append( sBoundary ).Append ( "--\r\n" );
        var eb = Encoding.ASCII.GetBytes ( sb.ToString() );
        ms.Write ( eb, 0, eb.Length );
      }
      ms.Seek(0, SeekOrigin.Begin);

      // upload the data
      wc.UploadData ( URL, "POST", ms.ToArray() );
    }
  }
}
