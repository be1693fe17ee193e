using System;
using System.Collections.Generic;

namespace JalvaDor.UI.Windows.Collections {
   /// <summary>
   /// Provides various extension methods to enumerables.
   /// </summary>
   public static class EnumerableExtensions {
      /// <summary>
      /// Performs the specified action on each item of the source enumerable.
      /// </summary>
      /// <typeparam name="T">The type contained in the source enumerable.</typeparam>
      /// <param name="source">The source enumerable.</param>
      /// <param name="action">The action to perform.</param>
      public static void ForEach<T>( this IEnumerable<T> source, Action<T> action ) {
         if ( source == null )
            throw new NullReferenceException( nameof( source ) );

         if ( action == null )
            throw new NullReferenceException( nameof( action ) );

         foreach ( T item in source )
            action( item );
      }
   }
}
