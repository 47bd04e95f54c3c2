using System;

namespace FenviRex
{
  /// <summary>
  /// A tile address used to label a tile file. This is used to compute
  /// tile addresses using a decimal, rather than quadtree form.
  /// </summary>
  public class TileAddress : IComparable<TileAddress>
  {
    /// <summary>
    /// MASKS[i] is the bit for level i (1 &lt;&lt; (i-1)). Index 0 is unused, so the index equals
    /// the zoom level, and 21 entries cover zoom 20.
    /// </summary>
    private static readonly uint[] MASKS = new uint [] {
      0, 1,2,4,8,16,32,64,128,
      256, 512, 1024, 2048, 4096, 8192, 16384, 32768,
      65536, 131072, 262144, 524288
    };

    /// <summary>
    /// Creates a TileAddress. If the X or Y values are less than 0, the
    /// value is then 0. If the zoom is less than 1 or greater than 20,
    /// it is normalized to that set.
    /// </summary>
    /// <param name="x">the X value</param>
    /// <param name="y">the Y value</param>
    /// <param name="zoom">the zoom level</param>
    public TileAddress( uint x, uint y, ushort zoom )
    {
      X = Math.Max( 0, x );
      Y = Math.Max( 0, y );
      // Zoom is clamped to 1..20 so that MASKS[Zoom] always exists. For example, 0 becomes 1 and
      // 25 becomes 20.
      Zoom = Math.Max( (ushort) 1, Math.Min( (ushort) 20, zoom ) );
    }

    /// <summary>the X tile position</summary>
    public uint X { get; private set; }

    /// <summary>the Y tile position</summary>
    public uint Y { get; private set; }

    /// <summary>the zoom level</summary>
    public ushort Zoom { get; private set; }

    /// <summary>the pixel X position</summary>
    public ulong PixelX { get { return (ulong) X << 8; } }

    /// <summary>the pixel Y position</summary>
    public ulong PixelY { get { return (ulong) Y << 8; } }

    /// <summary>the X, Y and zoom of this tile</summary>
    public override string ToString()
    {
      var sb = new System.Text.StringBuilder ("(");
      sb.AppendFormat("{0},{1},{2}", X,Y,Zoom).Append(')');
      return sb.ToString();
    }

    /// <summary>the filename of this tile</summary>
    public string Name
    {
      get
      {
        var sb = new System.Text.StringBuilder();
        // Writes one digit per level, from bit Zoom down to bit 1: the X bit adds 1 and the Y bit
        // adds 2. Example: zoom 2, X=1, Y=2 gives "21". Bits above Zoom are ignored.
        for ( uint i = Zoom; i > 0; i-- )
        {
          int x = ( ( MASKS[i] & X ) == 0 ) ? 0 : 1, y = ( ( MASKS[i] & Y ) == 0 ) ? 0 : 2;
          x += y; sb.Append( x );
        }
        return sb.ToString();
      }
    }

    /// <summary>compares a tile using X, Y, and Zoom</summary>
    public int CompareTo(TileAddress addr2)
    {
      // Tiles are ordered by zoom first, then X, then Y.
      int result = this.Zoom.CompareTo(addr2.Zoom);
      if ( result == 0 ) result = this.X.CompareTo(addr2.X);
      return ( result == 0 ) ? this.Y.CompareTo(addr2.Y) : result;
    }
  }
}
