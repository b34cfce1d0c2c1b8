// Stand-in for the runtime's GeneXus.Application: a context that holds the loaded data stores.
using System;
using System.Collections.Generic;
using GeneXus.Data;
namespace GeneXus.Application
{
   public interface IGxContext
   {
      IGxDataStore GetDataStore( string name );

      void SetDefaultTheme( string name );
   }

   public class GxContext : IGxContext
   {
      internal Dictionary<string, IGxDataStore> DataStores = new Dictionary<string, IGxDataStore>(StringComparer.OrdinalIgnoreCase);
      public string Theme = "";

      public IGxDataStore GetDataStore( string name )
      {
         return DataStores[name] ;
      }

      public void SetDefaultTheme( string name )
      {
         Theme = name;
      }
   }
}
