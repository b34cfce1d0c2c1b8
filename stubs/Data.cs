// Stand-in for the runtime's GeneXus.Data and GeneXus.Data.ADO: a data store is a PostgreSQL data
// source, and a command runs one statement on it through Npgsql, each taking effect on its own.
using System;
using Npgsql;
namespace GeneXus.Data
{
   public interface IGxDataStore
   {
      NpgsqlDataSource Db { get; }
   }

   public class GxDataStore : IGxDataStore
   {
      public GxDataStore( string connectionString )
      {
         Db = NpgsqlDataSource.Create(connectionString);
      }

      public NpgsqlDataSource Db { get; }
   }

   [Flags]
   public enum GxErrorMask
   {
      // An error saying that the object does not exist is passed over.
      IgnoreMissingObject = 4
   }
}

namespace GeneXus.Data.ADO
{
   public class GxCommand
   {
      protected NpgsqlCommand command ;

      public GxErrorMask ErrorMask { get; set; }

      /// <summary>
      /// The statement runs on the data source without a transaction. The timeout is in seconds,
      /// 0 for none; the last three arguments are not read by the stand-in.
      /// </summary>
      public GxCommand( NpgsqlDataSource db ,
                        string statement ,
                        IGxDataStore dataStore ,
                        int timeout ,
                        bool reuse ,
                        bool forUpdate ,
                        object parameters )
      {
         command = db.CreateCommand(statement);
         command.CommandTimeout = timeout;
      }

      public void ExecuteStmt( )
      {
         try
         {
            command.ExecuteNonQuery();
         }
         catch ( PostgresException exception ) when ( ErrorMask.HasFlag(GxErrorMask.IgnoreMissingObject) && ( exception.SqlState == PostgresErrorCodes.UndefinedObject || exception.SqlState == PostgresErrorCodes.UndefinedTable || exception.SqlState == PostgresErrorCodes.UndefinedFunction ) )
         {
         }
      }

      public void Drop( )
      {
         command.Dispose();
      }
   }
}
