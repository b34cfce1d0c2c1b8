namespace Jalnora.Security.API
{
   using GeneXus.Data.NTier;

   /// <summary>
   /// The cursors of the reorg step, on the Default data store, in the order that reorg.initialize
   /// registers their buffers: 0 to 5 count the rows of the six tables in TablesCount's order; 6
   /// and 7 find a table and a view by name and schema; 8 finds a column of a table in a schema.
   /// Names compare case-insensitively, since unquoted names are stored in lower case and "User"
   /// is quoted.
   /// </summary>
   public class reorg__default : IDataStoreHelper
   {
      public string getDataStoreName( )
      {
         return "Default" ;
      }

      public string[] getCursors( )
      {
         return new string[] {
            "SELECT COUNT(*) FROM gam.Repository",
            "SELECT COUNT(*) FROM gam.Session",
            "SELECT COUNT(*) FROM gam.SecurityPolicy",
            "SELECT COUNT(*) FROM gam.SessionHistory",
            "SELECT COUNT(*) FROM gam.\"User\"",
            "SELECT COUNT(*) FROM gam.EventSuscription",
            "SELECT tablename, schemaname FROM pg_tables WHERE lower(tablename) = lower($1) AND lower(schemaname) = lower($2)",
            "SELECT viewname, schemaname FROM pg_views WHERE lower(viewname) = lower($1) AND lower(schemaname) = lower($2)",
            "SELECT c.relname, n.nspname, a.attname, a.attrelid, c.oid, c.relname FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace WHERE lower(c.relname) = lower($1) AND lower(n.nspname) = lower($2) AND lower(a.attname) = lower($3) AND a.attnum > 0 AND NOT a.attisdropped"
         } ;
      }
   }
}
