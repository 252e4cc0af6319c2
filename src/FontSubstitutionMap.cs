using System.IO;
using System.Collections;

namespace Atalasoft.Imaging.Codec.Pdf
{
    /// <summary>
    /// Provides the capability for mapping font names to font files when rendering PDF documents.
    /// </summary>   
   public class FontSubstitutionMap
   {
      /// <summary>
      /// Font name -> the font's file path, or the stream that holds it.
      /// </summary>
      private Hashtable _fonts = new Hashtable();
      private string _searchPath;

      /// <summary>
      /// Returns an ICollection containing all the FontNames currently in the
      /// FontSubstitutionMap.
      /// </summary>
      public ICollection FontNames
      {
       get
       {
          return _fonts.Keys;
       }
      }

      /// <summary>
      /// Constructs a FontSubstitutionMap
      /// </summary>
      public  FontSubstitutionMap()
      {

      }

      /// <summary>
      /// Sets the search path used to locate fonts in a FontSubstitutionMap.  If this is set to null,
      /// the current directory will be used.
      /// </summary>
       public string SearchPath
       {
      set
      {
         _searchPath = value;
      }
       }

      /// <summary>
      /// Adds a new font to the FontSubstitutionMap.  If there is already a font in the map
      /// with the same name, the new font will replace the old one.
      /// </summary>
       public void Add(string fontName, string file)
       {
          _fonts[fontName] = Path.Combine(_searchPath ?? Directory.GetCurrentDirectory(), file);
       }

      /// <summary>
      /// Adds a new font to the FontSubstitutionMap.  If there is already a font in the map
      /// with the same name, the new font will replace the old one.
      /// </summary>
       public void Add(string fontName, Stream stream)
       {
          _fonts[fontName] = stream;
       }
      /// <summary>
      /// Clears the current font file -> font name mapping.
      /// </summary>
       public void Clear()
       {
          _fonts.Clear();
       }
    }
}
