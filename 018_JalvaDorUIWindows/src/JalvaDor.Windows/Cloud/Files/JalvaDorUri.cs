using System;

namespace JalvaDor.UI.Windows.Files.FileManagement {
   /// <summary>
   /// Represents a UN*X \WINDOWS acceptable uri, that is case-sensitive,  with / or \ separators
   /// </summary>
   public sealed class JalvaDorUri {
      /// <summary>
      /// Creates a new <see cref="JalvaDorUri"/> instance.
      /// </summary>
      /// <param name="path">Path for uri</param>
      /// <param name="separatorChar">Path's separator char, can be '\ or /'</param>
      public JalvaDorUri( string path, char separatorChar ) {
         if ( string.IsNullOrEmpty( path ) ) 
            throw new InvalidOperationException( Resources.Strings.ErrorPathCanNotBeEmpty );

         if ( separatorChar != '\\' && separatorChar != '/' ) 
            throw new InvalidOperationException( Resources.Strings.ErrorSeparatorCharacterIsInvalid );

         // The separator that was not chosen becomes the chosen one, and one trailing separator is
         // removed unless the path is a single character. For example, "a\b/" with '/' becomes
         // "a/b".
         this.Path = this.NormalizeUri( path, separatorChar );

         this.SeparatorChar = separatorChar;

         // A one-character path such as "/" is its own name.
         if ( this.Path.Length == 1 ) {
            this.Name = this.Path;
            return;
         }

         int lastSeparatorIndex = this.Path.LastIndexOf( this.SeparatorChar );

         if ( lastSeparatorIndex < 0 ) {
            this.Name = this.Path;

            return;
         }

         // Only one trailing separator is removed, so "a//" is left as "a/". In that case the name
         // is the separator itself, "/".
         if ( lastSeparatorIndex < this.Path.Length - 1 )
            this.Name = this.Path.Substring( lastSeparatorIndex + 1 );

         else
            this.Name = this.Path.Substring( lastSeparatorIndex );
      }


      /// <summary>
      /// Gets the file's or directories path.
      /// </summary>
      public string Path { get; private set; }

      /// <summary>
      /// Gets the search separator
      /// </summary>
      public char SeparatorChar { get; }

      /// <summary>
      /// Gets the name of file or directory.
      /// </summary>
      public string Name { get; private set; }

      /// <summary>
      /// Switches the separator
      /// </summary>
      private static char GetOtherSeparatorChar( char currentSeparator ) {
         return currentSeparator == '\\' ? '/' : '\\';
      }


      /// <summary>
      /// Normalizes the <paramref name="path"/> in accordance with the <paramref name="separator"/>
      /// </summary>
      private string NormalizeUri( string path, char separator ) {
         char otherSeparator = GetOtherSeparatorChar( separator );

         path = path.Replace( otherSeparator, separator );

         if ( path.Length > 1 && path[path.Length - 1] == separator )
            path = path.Substring( 0, path.Length - 1 );

         return path;
      }

      /// <summary>
      /// Gets a <see cref="JalvaDorUri"/> (or null if absent) of this instance's parent Uri
      /// </summary>
      public JalvaDorUri GetParentUri() {
         string normalizedPath = this.Path;

         int idx = normalizedPath.LastIndexOf( this.SeparatorChar );

         // A path with no separator has no parent.
         if ( idx == -1 ) {
            // this is the root item, there's no really a need to
            // assert the separator in its path's end (however there's
            // a need to do it internally)
            return null;
         }

         // A one-character path such as "/" has no parent.
         if ( normalizedPath.Length == 1 )
            return null;

         // A separator at index 0 keeps the leading separator, so "/a" gives "/". Otherwise "a/b"
         // gives "a".
         normalizedPath = normalizedPath.Substring( 0, idx > 0 ? idx : 1 );

         return new JalvaDorUri( normalizedPath, this.SeparatorChar );
      }
   }
}
