using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
namespace Jalnora.Security.API.Tests
{
   /// <summary>
   /// A new database, loaded with the old gam fixture and the test's own changes, and a settings
   /// file in a folder of its own that points the program's data stores at it. The server, user and
   /// password come from the settings file that ships with the program.
   /// </summary>
   public class TestDatabase
   {
      public string Folder ;
      public string ConfigFile ;
      protected NpgsqlDataSource dataSource ;

      public TestDatabase( string name ,
                           string changes = "" )
      {
         XDocument settings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "client.exe.config"));
         NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder((string)settings.Descendants("add").First().Attribute("connectionString"));
         builder.Database = "postgres";
         using (NpgsqlDataSource server = NpgsqlDataSource.Create(builder.ConnectionString))
         {
            server.CreateCommand("DROP DATABASE IF EXISTS " + name + " WITH (FORCE)").ExecuteNonQuery();
            server.CreateCommand("CREATE DATABASE " + name).ExecuteNonQuery();
         }
         builder.Database = name;
         dataSource = NpgsqlDataSource.Create(builder.ConnectionString);
         dataSource.CreateCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "old_gam.sql")) + changes).ExecuteNonQuery();
         foreach ( XElement store in settings.Descendants("add") )
         {
            store.SetAttributeValue("connectionString", builder.ConnectionString);
         }
         Folder = Directory.CreateTempSubdirectory("reorg").FullName;
         ConfigFile = Path.Combine(Folder, "client.exe.config");
         settings.Save(ConfigFile);
      }

      /// <summary>
      /// The query's rows, one a line, each row's values joined by spaces.
      /// </summary>
      public string Query( string sql )
      {
         using NpgsqlDataReader reader = dataSource.CreateCommand(sql).ExecuteReader();
         string rows = "";
         while ( reader.Read() )
         {
            rows += string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)) + "\n";
         }
         return rows ;
      }

      public string Columns( )
      {
         return Query("SELECT table_name, column_name, data_type FROM information_schema.columns WHERE table_schema = 'gam' ORDER BY 1, 2") ;
      }

      public string Indexes( )
      {
         return Query("SELECT indexname, substring(indexdef from '\\(.*\\)') FROM pg_indexes WHERE schemaname = 'gam' ORDER BY 1") ;
      }

      /// <summary>
      /// Starts the built program on this database, from the folder of its settings file, and
      /// hands back its exit code and what it printed.
      /// </summary>
      public (int ExitCode, string Output) Start( params string[] options )
      {
         ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardOutput = true };
         start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "reorganization.dll"));
         foreach ( string option in options )
         {
            start.ArgumentList.Add(option);
         }
         using Process process = Process.Start(start);
         string output = process.StandardOutput.ReadToEnd();
         process.WaitForExit();
         return (process.ExitCode, output) ;
      }
   }
}
