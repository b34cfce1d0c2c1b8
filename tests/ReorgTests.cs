/*
 * Runs the reorganization step against a fresh copy of the old gam schema in each test, either in
 * process, comparing the log list, or as a started program, comparing its printed lines and exit
 * code. A run that completes gives the six record counts, the seven block messages and the end
 * line, in that order, and each option drops part of that sequence. Schema state is read back
 * through TestDatabase's column and index listings. Tests run one at a time because
 * Config.ConfigFileName and the step's run log are static and the in-process tests replace them.
 */
using System.Collections;
using System.Linq;
using GeneXus.Application;
using GeneXus.Configuration;
using GeneXus.Data.NTier;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace Jalnora.Security.API.Tests
{
   public class ReorgTests
   {
      /// <summary>
      /// One line per table, in the order of the count cursors 0 to 5; the User table prints
      /// without its quotes.
      /// </summary>
      static readonly string[] Counts = { "Repository: 2 records", "Session: 3 records", "SecurityPolicy: 1 records", "SessionHistory: 4 records", "User: 2 records", "EventSuscription: 1 records" };
      /// <summary>
      /// Block messages in submit order: only SysConnectionConfig is created, between User and
      /// EventSuscription, and every other table is updated.
      /// </summary>
      static readonly string[] Blocks = { "Updating table Repository", "Updating table Session", "Updating table SecurityPolicy", "Updating table SessionHistory", "Updating table User", "Creating table SysConnectionConfig", "Updating table EventSuscription" };
      const string End = "Reorganization ended";

      static void AssertUpgraded( TestDatabase db )
      {
         // Each element is one "table column type" row, and the expected entries below must match
         // a whole row. "User" keeps its case because it is quoted, while the other tables read
         // back in lower case.
         string[] columns = db.Columns().Split('\n');
         foreach ( string column in new[] {
            "repository repusersessioncachetimeout integer", "repository repusertimetounblock integer", "repository repuserrecpwdkeytimeout integer", "repository repuseracttimeout integer",
            "securitypolicy secpolfrecminchangepwd integer", "securitypolicy secpolsestimeout integer",
            "session sesendedbyotherlogin boolean", "session sesotpexpire timestamp without time zone", "session sesotp character varying", "session sesidtoken character varying",
            "sessionhistory seshisendedbyotherlogin boolean", "sessionhistory seshisidtoken character varying",
            "User userlastfailedloginattempt timestamp without time zone", "User userfailedloginattempts smallint", "User userotpfailedattempts smallint", "User userotplastdaterequestcode date",
            "User userotpdailynumbercodes smallint", "User userotplastlockeddate timestamp without time zone", "User userotpnumberlocked smallint", "User userenabletwofactorauth boolean",
            "sysconnectionconfig sysconncfgkey character", "sysconnectionconfig sysconncfgrep character", "sysconnectionconfig sysconncfgname character varying",
            "sysconnectionconfig sysconncfguser character varying", "sysconnectionconfig sysconncfgpwd character", "sysconnectionconfig sysconncfgjson text" } )
         {
            Assert.Contains(column, columns);
         }
         // This is an exact match, so an extra, missing or differently keyed index fails the
         // check.
         Assert.Equal(UpgradedIndexes, db.Indexes());
      }

      /// <summary>
      /// Each entry is an index name and the parenthesised column list from its definition, in the
      /// order the Indexes query sorts them. isesopesys on opesysid is what the no-check test's
      /// leftover index must become.
      /// </summary>
      const string UpgradedIndexes = "User_pkey (userguid)\neventsuscription_pkey (evesusid)\nisesopesys (opesysid)\nisesuser (userguid, repid)\n"
         + "repository_pkey (repid)\nsecuritypolicy_pkey (secpolid)\nsession_pkey (sestoken)\nsessionhistory_pkey (seshistoken)\n"
         + "sysconnectionconfig_pkey (sysconncfgkey, sysconncfgrep, sysconncfgname)\nueventsuscription (repid, evesusentity, evesusstatus, evesusdsc)\n"
         + "usesparenttokenusersts (sesexttoken, userguid, sessts)\nusesrefreshtoken (repid, sestype, sessts, sesappid, sesrefreshtoken)\n"
         + "usesrepparenttokenusersts (repid, sesexttoken, userguid, sessts)\n"
         + "usessionuserotpcode (repid, sesappid, sesauttypename, userguid, sessts, sesotp, sesdate DESC)\nusestoken (sestoken)\n"
         + "usesuserappparent (userguid, sesappid, sesexttoken)\n";

      static string[] Lines( string output )
      {
         // Removing empty entries drops the blank after the final newline, so the expected arrays
         // need no trailing empty string.
         return output.Split('\n', System.StringSplitOptions.RemoveEmptyEntries) ;
      }

      [Fact]
      public void UpgradeCountsRunsTheBlocksAndUpgradesTheSchema( )
      {
         TestDatabase db = new TestDatabase("reorg_upgrade");
         Config.ConfigFileName = db.ConfigFile;
         // The step hands back the list it filled, so its order is the order of the AddMsg calls.
         ArrayList log = new reorganization().execute();
         Assert.Equal(Counts.Concat(Blocks).Append(End), log.Cast<string>());
         AssertUpgraded(db);
      }

      [Fact]
      public void EmbeddedStepRunsInTheCallersContext( )
      {
         TestDatabase db = new TestDatabase("reorg_embedded");
         Config.ConfigFileName = db.ConfigFile;
         // The test loads the context itself from the settings file set above, so the step must
         // run on the data stores it is given.
         GxContext context = new GxContext();
         DataStoreUtil.LoadDataStores(context);
         new reorg(context).execute();
         AssertUpgraded(db);
      }

      [Fact]
      public void CheckRefusesAnUpgradedColumnOrTableAndRunsNoDdl( )
      {
         TestDatabase db = new TestDatabase("reorg_check_column", "ALTER TABLE gam.Session ADD SesOTP VARCHAR(250);");
         string columns = db.Columns();
         (int exitCode, string output) = db.Start();
         // A refused check sets a nonzero exit code but still ends with the normal end line, not
         // the failure line.
         Assert.NotEqual(0, exitCode);
         Assert.Equal(new[] { "Column SesOTP already exists in table Session", End }, Lines(output));
         // Unchanged columns show that no block ran after the refusal.
         Assert.Equal(columns, db.Columns());
         db = new TestDatabase("reorg_check_table", "CREATE TABLE gam.SysConnectionConfig (SysConnCfgKey CHAR(40));");
         Assert.Equal("Table SysConnectionConfig already exists", Lines(db.Start().Output)[0]);
         // The quoted User table is checked too, and its message names it without quotes.
         db = new TestDatabase("reorg_check_user", "ALTER TABLE gam.\"User\" ADD UserEnableTwoFactorAuth BOOLEAN;");
         Assert.Equal("Column UserEnableTwoFactorAuth already exists in table User", Lines(db.Start().Output)[0]);
      }

      [Fact]
      public void RecordCountOnlyPrintsTheCountsAndAltersNothing( )
      {
         TestDatabase db = new TestDatabase("reorg_recordcount");
         string columns = db.Columns();
         string indexes = db.Indexes();
         (int exitCode, string output) = db.Start("-recordcount");
         Assert.Equal(0, exitCode);
         // Only the counts are printed, with no block messages, and the exit code stays 0.
         Assert.Equal(Counts.Append(End), Lines(output));
         Assert.Equal(columns, db.Columns());
         Assert.Equal(indexes, db.Indexes());
      }

      [Fact]
      public void ResumeSkipsTheCountsAndRunsTheBlocks( )
      {
         TestDatabase db = new TestDatabase("reorg_resume");
         (int exitCode, string output) = db.Start("-resume");
         Assert.Equal(0, exitCode);
         // Resume skips the counts but still runs every block.
         Assert.Equal(Blocks.Append(End), Lines(output));
         AssertUpgraded(db);
      }

      [Fact]
      public void NoCheckPassesOverAMissingIndexAndReplacesALeftoverIndexAndView( )
      {
         // Before the run, the fixture's ISESSION1 is dropped, ISESOPESYS is created on the wrong
         // column, and SysConnectionConfig is made a view. The run must get past all three and end
         // with the expected index and table.
         TestDatabase db = new TestDatabase("reorg_nocheck", "DROP INDEX gam.ISESSION1; CREATE INDEX ISESOPESYS ON gam.Session (UserGUID); CREATE VIEW gam.SysConnectionConfig AS SELECT 1 AS SysConnCfgKey;");
         (int exitCode, string output) = db.Start("-nocheck");
         Assert.Equal(0, exitCode);
         Assert.Equal(Counts.Concat(Blocks).Append(End), Lines(output));
         AssertUpgraded(db);
      }

      [Fact]
      public void FailingStatementEndsTheRunWithTheDatabasesMessage( )
      {
         TestDatabase db = new TestDatabase("reorg_failure", "ALTER TABLE gam.Repository ALTER COLUMN RepUserActTimeOut TYPE VARCHAR(10); UPDATE gam.Repository SET RepUserActTimeOut = 'soon';");
         (int exitCode, string output) = db.Start();
         Assert.NotEqual(0, exitCode);
         // Six counts, the first block's message, then the failure line: the Repository block
         // throws and no later block runs.
         Assert.Equal(Counts.Append(Blocks[0]).Append("Reorganization failed with an error"), Lines(output).Take(8));
         // 42804 is PostgreSQL's datatype_mismatch code, so the last printed line carries the
         // database's own error.
         Assert.Contains("42804", Lines(output).Last());
         // Session gains no columns because its block comes after the failing one.
         Assert.DoesNotContain("sesotp", db.Columns());
      }
   }
}
