// Stand-in for the runtime's GeneXus.Data.NTier: loads the data stores from the settings file and
// runs a helper's cursors, reading each row into the buffers that the caller registered.
using System;
using System.Data;
using System.Xml.Linq;
using GeneXus.Application;
using GeneXus.Configuration;
using GeneXus.Data;
using Npgsql;
namespace GeneXus.Data.NTier
{
   /// <summary>
   /// The cursors of one step: the data store they run on, and their SQL in cursor order, with
   /// $1, $2, ... for the parameters in the order that execute hands them.
   /// </summary>
   public interface IDataStoreHelper
   {
      string getDataStoreName( );

      string[] getCursors( );
   }

   public interface IDataStoreProvider
   {
      void execute( int cursor );

      void execute( int cursor ,
                    Object[] parms );

      short getStatus( int cursor );

      void readNext( int cursor );

      void close( int cursor );
   }

   public class DataStoreProvider : IDataStoreProvider
   {
      protected const short EndOfCursor = 101 ;
      protected IGxDataStore dataStore ;
      protected string[] cursors ;
      protected Object[][] buffers ;
      protected NpgsqlDataReader[] readers ;
      protected short[] status ;

      public DataStoreProvider( IGxContext context ,
                                IDataStoreHelper helper ,
                                Object[][] buffers )
      {
         dataStore = context.GetDataStore(helper.getDataStoreName());
         cursors = helper.getCursors();
         this.buffers = buffers;
         readers = new NpgsqlDataReader[cursors.Length];
         status = new short[cursors.Length];
      }

      public void execute( int cursor )
      {
         execute(cursor, new Object[0]);
      }

      public void execute( int cursor ,
                           Object[] parms )
      {
         NpgsqlCommand command = new NpgsqlCommand(cursors[cursor], dataStore.Db.OpenConnection());
         foreach ( Object parm in parms )
         {
            command.Parameters.Add(new NpgsqlParameter { Value = parm });
         }
         readers[cursor] = command.ExecuteReader(CommandBehavior.CloseConnection);
         readNext(cursor);
      }

      public short getStatus( int cursor )
      {
         return status[cursor] ;
      }

      /// <summary>
      /// Each column of the row goes into element 0 of the cursor's buffer array at the same
      /// position, converted to the array's element type.
      /// </summary>
      public void readNext( int cursor )
      {
         NpgsqlDataReader reader = readers[cursor];
         if ( ! reader.Read() )
         {
            status[cursor] = EndOfCursor;
            return ;
         }
         status[cursor] = 0;
         for ( int column = 0 ; column < buffers[cursor].Length ; column++ )
         {
            Array buffer = (Array)buffers[cursor][column];
            buffer.SetValue(Convert.ChangeType(reader.GetValue(column), buffer.GetType().GetElementType()), 0);
         }
      }

      public void close( int cursor )
      {
         readers[cursor].Dispose();
         readers[cursor] = null;
      }
   }

   public static class DataStoreUtil
   {
      /// <summary>
      /// Reads every connection in the settings file's connectionStrings into the context as a
      /// data store of that name.
      /// </summary>
      public static void LoadDataStores( IGxContext context )
      {
         foreach ( XElement store in XDocument.Load(Config.ConfigFileName).Descendants("connectionStrings").Elements("add") )
         {
            ((GxContext)context).DataStores[(string)store.Attribute("name")] = new GxDataStore((string)store.Attribute("connectionString"));
         }
      }
   }
}
