using System.IO;
using System.Text;

namespace FenviRex
{
  /// <summary>
  /// A serializable MIME part.
  /// </summary>
  abstract class MimePart
  {
    /// <summary>the name of the part</summary>
    public string Name { get; set; }
    /// <summary>the content disposition line of the part</summary>
    public abstract string ContentDisposition { get; }
    /// <summary>the content type</summary>
    public abstract string ContentType { get; }
    /// <summary>the boundary of the part</summary>
    public string Boundary { get; set; }

    /// <summary>
    /// Writes this part to a stream.
    /// </summary>
    /// <param name="s">the stream to write to</param>
    public abstract void CopyTo( Stream s );
  }

  /// <summary>
  /// A name-value pair part.
  /// </summary>
  class NameValuePart : MimePart
  {
    private readonly StringBuilder _sb = new StringBuilder();

    /// <summary>the content disposition line of the part</summary>
    public override string ContentDisposition { get { return "Content-Disposition: form-data; "; } }
    /// <summary>the content type</summary>
    public override string ContentType { get { return string.Empty; } }

    /// <summary>
    /// Writes this part to a stream.
    /// </summary>
    /// <param name="s">the stream to write to</param>
    public override void CopyTo( Stream s )
    {
      // All header and value text goes through Encoding.ASCII, so any non-ASCII character is
      // written as '?'.
      var line = new System.Text.StringBuilder( "--" + Boundary + "\r\n" );
      line.Append( ContentDisposition ).Append( "name=\"" + Name + "\"\r\n\r\n" );
      // Every pair added through Add shares this single part body.
      line.Append( _sb.ToString() ).Append( "\r\n" );
      var eb = Encoding.ASCII.GetBytes( line.ToString() );
      s.Write ( eb, 0, eb.Length );
    }

    /// <summary>
    /// Adds a key-value pair to this part.
    /// </summary>
    /// <param name="key">the name of the parameter</param>
    /// <param name="value">the corresponding value</param>
    public void Add( string key, string value )
    {
      // Keys and values are written as-is, with no escaping. Each pair ends with a bare '\n',
      // while the headers use CRLF.
      _sb.Append( key ).Append( '=' ).Append( value ).Append( '\n' );
    }
  }

  /// <summary>
  /// A file part.
  /// </summary>
  class FilePart : MimePart
  {
    private readonly byte[] _data;

    /// <summary>the content disposition line of the part</summary>
    public override string ContentDisposition { get { return "Content-Disposition: form-data; name=\"" + Name + "\"; filename=\"" + FileName + "\"\r\n"; } }
    /// <summary>the content type</summary>
    public override string ContentType { get; }
    /// <summary>the file name</summary>
    public string FileName { get; }

    /// <summary>
    /// Creates a file part.
    /// </summary>
    /// <param name="name">the name</param>
    /// <param name="contentType">the content type of the file</param>
    /// <param name="data">the file data</param>
    /// <param name="fileName">the file name</param>
    public FilePart( string name, string contentType, byte[] data, string fileName )
    {
      Name = name;
      ContentType = contentType;
      FileName = fileName;
      _data = data;
    }

    /// <summary>
    /// Writes this part to a stream.
    /// </summary>
    /// <param name="s">the stream to write to</param>
    public override void CopyTo( Stream s )
    {
      var sb = new System.Text.StringBuilder( "--" + Boundary + "\r\n" );
      // ContentDisposition already ends in CRLF, so Content-Type goes on its own line. The blank
      // line that follows ends the headers.
      sb.Append(ContentDisposition).Append("Content-Type: ").Append(ContentType).Append("\r\n\r\n");
      var eb = Encoding.ASCII.GetBytes( sb.ToString() );
      s.Write ( eb, 0, eb.Length );
      // data must be non-null; the bytes are written raw straight after the headers, and a CRLF
      // ends them before the next delimiter.
      s.Write ( _data, 0, _data.Length );
      s.Write ( new byte[] { 13, 10 }, 0, 2 );
    }
  }
}
