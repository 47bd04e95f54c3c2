using System;

namespace FenviRex
{
  /// <summary>
  /// ILS category.
  /// </summary>
  /// <remarks>
  /// <para>References:</para>
  /// <em>https://en.wikipedia.org/wiki/Category_I_precision_approach</em>
  /// <em>https://en.wikipedia.org/wiki/Category_II_precision_approach</em>
  /// <em>https://en.wikipedia.org/wiki/Category_III_precision_approach</em>
  /// </remarks>
  public class ILSCategory : IComparable<ILSCategory>
  {
    /// <summary>non-precision runways</summary>
    public static readonly ILSCategory NONE = new ILSCategory ("NONE",0,Char.MinValue,2500,3500);
    /// <summary>cat I ILS</summary>
    public static readonly ILSCategory CATI = new ILSCategory ("CATI",1,Char.MinValue,200,2400);
    /// <summary>cat II ILS</summary>
    public static readonly ILSCategory CATII = new ILSCategory ("CATII",2,Char.MinValue,100,1150);
    /// <summary>cat IIIa ILS</summary>
    public static readonly ILSCategory CATIIIa = new ILSCategory ("CATIIIa",3,'a',50,660);
		/// <summary>cat IIIb ILS</summary>
    public static readonly ILSCategory CATIIIb = new ILSCategory ("CATIIIb",3,'b',25,250);
    /// <summary>cat IIIc ILS</summary>
    public static readonly ILSCategory CATIIIc = new ILSCategory ("CATIIIc",3,'c',10,50);
    /// <summary>
    /// Categories are ordered from least to most restrictive. Categorize returns the first one
    /// whose minima are exceeded, so this order matters.
    /// </summary>
    private static readonly ILSCategory[] ALL = new [] {
      NONE,CATI,CATII,CATIIIa,CATIIIb,CATIIIc
    };

    private readonly string _name;
    private readonly char _subCat;

    /// <summary>the dominant category</summary>
    public UInt16 Category { get; private set; }

    /// <summary>the visibility minimums</summary>
    public UInt16 Visibility { get; private set; }

    /// <summary>the ceiling requirement</summary>
    public UInt16 Ceiling { get; private set; }
    
    /// <summary>
    /// Note the argument order is ceiling first, then visibility; CATI is ceiling 200 and
    /// visibility 2400.
    /// </summary>
    private ILSCategory( String name,UInt16 category,char sc,UInt16 ceil,UInt16 viz )
    {
      _name = name; Category = category;
      // The subcategory is stored lowercase. When there is none it stays '\0', which sorts before
      // 'a'.
      if ( sc != Char.MinValue ) this._subCat = Char.ToLower ( sc );
      
      this.Visibility = viz;
      this.Ceiling = ceil;
    }

    /// <sumamry>the name of this category</sumamry>
    public override string ToString ()
    {
      return _name;
    }
    
    /// <summary>the hash of this category</summary>
    public override int GetHashCode ()
    {
      return _name.GetHashCode();
    }
    
    /// <summary>compares this ILS category to another</summary>
    public int CompareTo ( ILSCategory c2 )
    {
      int v = this.Category.CompareTo ( c2.Category );
      // Categories are ordered by main category first, then by subcategory.
      return ( v == 0 ) ? this._subCat.CompareTo ( c2._subCat ) : v;
    }

    /// <summary>
    /// Categorizes a ceiling height and visibility into the most restrictive ILS
    /// category it belongs to.
    /// </summary>
    /// <param name="viz">the ground visibility, in statute miles</param>
    /// <param name="ceil">the precision approach ceiling, in feet</param>
    /// <returns>the ILS category</returns>
    public static ILSCategory Categorize( double viz, UInt16 ceil )
    {
      for ( int i = 0;i < ALL.Length; i++ )
      {
        ILSCategory ic = ALL[i];
        // Both values must strictly exceed the minima. Example: viz 3000 with ceil 300 fails NONE
        // (3500) but passes CATI.
        if ( viz > ic.Visibility && ceil > ic.Ceiling ) return ic; // unlimited approaches!
      }
      // NONE is the fallback when no category fits.
      return NONE;
    }

    /// <summary>
    /// Gets an ILS category, from its name.
    /// </summary>
    /// <param name="cat">the name of the category to get</param>
    /// <returns>the ILS category</returns>
    public static ILSCategory Get( String cat )
    {
      for ( int i = 0;i < ALL.Length; i++ )
      {
        ILSCategory ic = ALL[i];
        // The name match ignores case, and an unknown name yields NONE.
        if ( ic.ToString().Equals ( cat, StringComparison.OrdinalIgnoreCase ) ) return ic;
      }
      return NONE;
    }
  }
}
