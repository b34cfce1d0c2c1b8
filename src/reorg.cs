/*
 * Applies a fixed schema upgrade to tables in the gam schema of the Default data store. It changes
 * several Repository and SecurityPolicy columns to integer, adds new Session, SessionHistory and
 * User columns, rebuilds Session and EventSuscription indexes and creates the SysConnectionConfig
 * table. execute calls initialize, which wires nine reorg__default cursors to one-element buffer
 * arrays, and then runs PreviousCheck before anything changes. If the check passes, row counts are
 * printed and, unless only counts are wanted, seven numbered blocks naming public methods are
 * registered with ReorgExecute and submitted. Every DDL statement goes through the shared scmdbuf
 * and RGZ fields, one GxCommand at a time.
 */
using GeneXus;
using System;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.ADO;
using GeneXus.Data.NTier;
using GeneXus.Reorg;
using GeneXus.Resources;
namespace Jalnora.Security.API
{
   /// <summary>
   /// The public Reorganize and Create methods are the units of work, and the private methods
   /// decide whether and in what order they run.
   /// </summary>
   public class reorg : GXReorganization
   {
      /// <summary>
      /// ExecuteReorganization does nothing unless this is zero.
      /// </summary>
      protected short ErrCode ;
      /// <summary>
      /// Row counts per table, filled by TablesCount from cursors 0 to 5 and only printed.
      /// </summary>
      protected int RepositoryCount ;
      protected int SessionCount ;
      protected int SecurityPolicyCount ;
      protected int SessionHistoryCount ;
      protected int UserCount ;
      protected int EventSuscriptionCount ;
      /// <summary>
      /// Text of the DDL statement being sent; every reorganize method overwrites it before
      /// building RGZ.
      /// </summary>
      protected string scmdbuf ;
      /// <summary>
      /// Schema name passed to ColumnExist and tableexist; PreviousCheck sets it to "gam", matching
      /// the gam. prefix used in all DDL below.
      /// </summary>
      protected string sSchemaVar ;
      /// <summary>
      /// Null flags for the catalog fields below, copied from the cursor buffers on each row read.
      /// </summary>
      protected bool ntablename ;
      protected bool nschemaname ;
      protected bool ncolumnname ;
      protected bool nattrelid ;
      protected bool noid ;
      protected bool nrelname ;
      /// <summary>
      /// Scratch copies of the last catalog row read by tableexist or ColumnExist; the checks only
      /// use whether any row came back, not these values.
      /// </summary>
      protected string tablename ;
      protected string schemaname ;
      protected string columnname ;
      protected string attrelid ;
      protected string oid ;
      protected string relname ;
      /// <summary>
      /// Both data stores are looked up in each constructor, and all DDL below runs on dsDefault's
      /// connection.
      /// </summary>
      protected IGxDataStore dsGAM ;
      protected IGxDataStore dsDefault ;
      /// <summary>
      /// Command for the current statement; each statement gets a new GxCommand, which is dropped
      /// after it executes.
      /// </summary>
      protected GxCommand RGZ ;
      /// <summary>
      /// Cursor provider built in initialize. The integer passed to execute, readNext, getStatus
      /// and close selects a cursor by its position in the buffer table given there.
      /// </summary>
      protected IDataStoreProvider pr_default ;
      /// <summary>
      /// Single-element output buffers for the count cursors 0 to 5; TablesCount reads element 0
      /// after each execute.
      /// </summary>
      protected int[] P00012_ARepositoryCount ;
      protected int[] P00023_ASessionCount ;
      protected int[] P00034_ASecurityPolicyCount ;
      protected int[] P00045_ASessionHistoryCount ;
      protected int[] P00056_AUserCount ;
      protected int[] P00067_AEventSuscriptionCount ;
      /// <summary>
      /// Output buffers for cursor 6, the first of the two table-existence queries in tableexist.
      /// </summary>
      protected string[] P00078_Atablename ;
      protected bool[] P00078_ntablename ;
      protected string[] P00078_Aschemaname ;
      protected bool[] P00078_nschemaname ;
      /// <summary>
      /// Output buffers for cursor 7, the second table-existence query in tableexist.
      /// </summary>
      protected string[] P00089_Atablename ;
      protected bool[] P00089_ntablename ;
      protected string[] P00089_Aschemaname ;
      protected bool[] P00089_nschemaname ;
      /// <summary>
      /// Output buffers for cursor 8, the column-existence query in ColumnExist.
      /// </summary>
      protected string[] P000910_Atablename ;
      protected bool[] P000910_ntablename ;
      protected string[] P000910_Aschemaname ;
      protected bool[] P000910_nschemaname ;
      protected string[] P000910_Acolumnname ;
      protected bool[] P000910_ncolumnname ;
      protected string[] P000910_Aattrelid ;
      protected bool[] P000910_nattrelid ;
      protected string[] P000910_Aoid ;
      protected bool[] P000910_noid ;
      protected string[] P000910_Arelname ;
      protected bool[] P000910_nrelname ;

      /// <summary>
      /// Standalone entry. It creates its own context, loads all data stores and marks itself as
      /// the main program before picking the GAM and Default stores.
      /// </summary>
      public reorg( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Modern");
      }

      /// <summary>
      /// Embedded entry. It reuses the caller's context, so the GAM and Default stores are taken
      /// from there, and IsMain stays false.
      /// </summary>
      public reorg( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// initialize must run first because it creates pr_default and the buffer arrays that
      /// executePrivate and its callees read; executePrivate alone would use a null provider.
      /// </summary>
      public void execute( )
      {
         initialize();
         executePrivate();
      }

      private void executePrivate( )
      {
         // When PreviousCheck reports a conflict, nothing is altered; the check has already
         // recorded the reason through SetCheckError.
         if ( PreviousCheck( ) )
         {
            ExecuteReorganization( ) ;
         }
      }

      private void FirstActions( )
      {
      }

      /// <summary>
      /// Changes four Repository columns to integer with one ALTER per column. Each statement gets
      /// its own GxCommand with error mask 33, runs and is dropped before the next one is built.
      /// </summary>
      public void ReorganizeRepository( )
      {
         scmdbuf = " ALTER TABLE gam.Repository ALTER COLUMN RepUserSessionCacheTimeout TYPE integer  " ;
         // The command is bound to the Default data store's connection, and ExecuteStmt runs the
         // text held in scmdbuf.
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         scmdbuf = " ALTER TABLE gam.Repository ALTER COLUMN RepUserTimeToUnblock TYPE integer  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         scmdbuf = " ALTER TABLE gam.Repository ALTER COLUMN RepUserRecPwdKeyTimeOut TYPE integer  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         scmdbuf = " ALTER TABLE gam.Repository ALTER COLUMN RepUserActTimeOut TYPE integer  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
      }

      /// <summary>
      /// Adds four Session columns and drops two older indexes. It then creates seven indexes, each
      /// with the same create, or drop-and-recreate, pattern.
      /// </summary>
      public void ReorganizeSession( )
      {
         // The columns are added first because the USESSIONUSEROTPCODE index at the end of this
         // method includes SesOTP; moving this statement later would make that CREATE INDEX fail.
         // PreviousCheck rejects the run beforehand if any of these four columns already exists.
         scmdbuf = " ALTER TABLE gam.Session ADD SesEndedByOtherLogin BOOLEAN , ADD SesOTPExpire timestamp without time zone , ADD SesOTP VARCHAR(250) , ADD SesIdToken VARCHAR(4096)  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         // These two drops are not wrapped in try and use error mask 36, while the creates use 33.
         scmdbuf = " DROP INDEX gam.ISESSION1 " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)36;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         scmdbuf = " DROP INDEX gam.ISESSION " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)36;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         // If the CREATE throws for any reason, the catch drops an index of that name and creates
         // it once more. A failure inside the catch is not caught here and leaves the method. The
         // six blocks that follow repeat this for the other indexes.
         try
         {
            scmdbuf = " CREATE INDEX ISESOPESYS ON gam.Session (OpeSysId ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.ISESOPESYS " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX ISESOPESYS ON gam.Session (OpeSysId ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX ISESUSER ON gam.Session (UserGUID ,RepId ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.ISESUSER " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX ISESUSER ON gam.Session (UserGUID ,RepId ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX USESTOKEN ON gam.Session (SesToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESTOKEN " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESTOKEN ON gam.Session (SesToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX USESREPPARENTTOKENUSERSTS ON gam.Session (RepId ,SesExtToken ,UserGUID ,SesSts ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESREPPARENTTOKENUSERSTS " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESREPPARENTTOKENUSERSTS ON gam.Session (RepId ,SesExtToken ,UserGUID ,SesSts ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX USESREFRESHTOKEN ON gam.Session (RepId ,SesType ,SesSts ,SesAppId ,SesRefreshToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESREFRESHTOKEN " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESREFRESHTOKEN ON gam.Session (RepId ,SesType ,SesSts ,SesAppId ,SesRefreshToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX USESUSERAPPPARENT ON gam.Session (UserGUID ,SesAppId ,SesExtToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESUSERAPPPARENT " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESUSERAPPPARENT ON gam.Session (UserGUID ,SesAppId ,SesExtToken ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            scmdbuf = " CREATE INDEX USESPARENTTOKENUSERSTS ON gam.Session (SesExtToken ,UserGUID ,SesSts ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESPARENTTOKENUSERSTS " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESPARENTTOKENUSERSTS ON gam.Session (SesExtToken ,UserGUID ,SesSts ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         try
         {
            // The last key, SesDate, is indexed in descending order after six equality-style
            // columns, one of which is the SesOTP column added at the start of this method.
            scmdbuf = " CREATE INDEX USESSIONUSEROTPCODE ON gam.Session (RepId ,SesAppId ,SesAutTypeName ,UserGUID ,SesSts ,SesOTP ,SesDate DESC) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.USESSIONUSEROTPCODE " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX USESSIONUSEROTPCODE ON gam.Session (RepId ,SesAppId ,SesAutTypeName ,UserGUID ,SesSts ,SesOTP ,SesDate DESC) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
      }

      /// <summary>
      /// Changes two SecurityPolicy columns to integer with the same one-command-per-statement
      /// pattern as ReorganizeRepository.
      /// </summary>
      public void ReorganizeSecurityPolicy( )
      {
         scmdbuf = " ALTER TABLE gam.SecurityPolicy ALTER COLUMN SecPolFrecMinChangePwd TYPE integer  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         scmdbuf = " ALTER TABLE gam.SecurityPolicy ALTER COLUMN SecPolSesTimeOut TYPE integer  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
      }

      public void ReorganizeSessionHistory( )
      {
         // Both columns are added in one statement, and PreviousCheck refuses the run if either
         // already exists in SessionHistory.
         scmdbuf = " ALTER TABLE gam.SessionHistory ADD SesHisEndedByOtherLogin BOOLEAN , ADD SesHisIdToken VARCHAR(4096)  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
      }

      public void ReorganizeUser( )
      {
         // User is quoted because USER is a reserved word in SQL. All eight columns are added in a
         // single ALTER, and PreviousCheck checks each of them beforehand.
         scmdbuf = " ALTER TABLE gam.\"User\" ADD UserLastFailedLoginAttempt timestamp without time zone , ADD UserFailedLoginAttempts smallint , ADD UserOTPFailedAttempts smallint , ADD UserOTPLastDateRequestCode date , ADD UserOTPDailyNumberCodes smallint , ADD UserOTPLastLockedDate timestamp without time zone , ADD UserOTPNumberLocked smallint , ADD UserEnableTwoFactorAuth BOOLEAN  " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)33;
         RGZ.ExecuteStmt();
         RGZ.Drop();
      }

      /// <summary>
      /// Creates SysConnectionConfig with a three-column primary key. If that fails, it clears
      /// whatever object holds the name and creates the table again.
      /// </summary>
      public void CreateSysConnectionConfig( )
      {
         try
         {
            // When PreviousCheck ran, it already stopped the reorganization if this table existed.
            // The catch path is therefore reached when the check was skipped or the create failed
            // some other way.
            scmdbuf = " CREATE TABLE gam.SysConnectionConfig (SysConnCfgKey CHAR(40) NOT NULL , SysConnCfgRep CHAR(40) NOT NULL , SysConnCfgName VARCHAR(120) NOT NULL , SysConnCfgUser VARCHAR(100) , SysConnCfgPwd CHAR(254) NOT NULL , SysConnCfgJson TEXT , PRIMARY KEY(SysConnCfgKey, SysConnCfgRep, SysConnCfgName))  " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            // Fallback chain: try DROP TABLE; if that throws, try DROP VIEW with CASCADE; if that
            // also throws, try DROP FUNCTION with CASCADE, whose own failure is swallowed.
            // Whichever step ends the chain, the CREATE below runs next, and an exception from it
            // is not caught.
            try
            {
               scmdbuf = " DROP TABLE gam.SysConnectionConfig " ;
               RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
               RGZ.ErrorMask = (GxErrorMask)33;
               RGZ.ExecuteStmt();
               RGZ.Drop();
            }
            catch 
            {
               try
               {
                  scmdbuf = " DROP VIEW gam.SysConnectionConfig CASCADE " ;
                  RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
                  RGZ.ErrorMask = (GxErrorMask)33;
                  RGZ.ExecuteStmt();
                  RGZ.Drop();
               }
               catch 
               {
                  try
                  {
                     scmdbuf = " DROP FUNCTION gam.SysConnectionConfig CASCADE " ;
                     RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
                     RGZ.ErrorMask = (GxErrorMask)36;
                     RGZ.ExecuteStmt();
                     RGZ.Drop();
                  }
                  catch 
                  {
                  }
               }
            }
            scmdbuf = " CREATE TABLE gam.SysConnectionConfig (SysConnCfgKey CHAR(40) NOT NULL , SysConnCfgRep CHAR(40) NOT NULL , SysConnCfgName VARCHAR(120) NOT NULL , SysConnCfgUser VARCHAR(100) , SysConnCfgPwd CHAR(254) NOT NULL , SysConnCfgJson TEXT , PRIMARY KEY(SysConnCfgKey, SysConnCfgRep, SysConnCfgName))  " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
      }

      public void ReorganizeEventSuscription( )
      {
         // The old index is dropped first, outside any try. The create then follows the same retry
         // pattern as the Session indexes, dropping again and recreating if it throws.
         scmdbuf = " DROP INDEX gam.UEVENTSUSCRIPTION " ;
         RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
         RGZ.ErrorMask = (GxErrorMask)36;
         RGZ.ExecuteStmt();
         RGZ.Drop();
         try
         {
            scmdbuf = " CREATE INDEX UEVENTSUSCRIPTION ON gam.EventSuscription (RepId ,EveSusEntity ,EveSusStatus ,EveSusDsc ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
         catch 
         {
            scmdbuf = " DROP INDEX gam.UEVENTSUSCRIPTION " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)36;
            RGZ.ExecuteStmt();
            RGZ.Drop();
            scmdbuf = " CREATE INDEX UEVENTSUSCRIPTION ON gam.EventSuscription (RepId ,EveSusEntity ,EveSusStatus ,EveSusDsc ) " ;
            RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
            RGZ.ErrorMask = (GxErrorMask)33;
            RGZ.ExecuteStmt();
            RGZ.Drop();
         }
      }

      /// <summary>
      /// Prints the row count of each table this reorganization touches, in block order. In resume
      /// mode nothing is queried or printed.
      /// </summary>
      private void TablesCount( )
      {
         if ( ! IsResumeMode( ) )
         {
            // Each cursor is executed, its count is read from element 0 of the matching buffer,
            // and the cursor is closed before the next one. For example, execute(1) fills
            // P00023_ASessionCount, whose element 0 becomes SessionCount.
            pr_default.execute(0);
            RepositoryCount = P00012_ARepositoryCount[0];
            pr_default.close(0);
            PrintRecordCount("Repository", RepositoryCount);
            pr_default.execute(1);
            SessionCount = P00023_ASessionCount[0];
            pr_default.close(1);
            PrintRecordCount("Session", SessionCount);
            pr_default.execute(2);
            SecurityPolicyCount = P00034_ASecurityPolicyCount[0];
            pr_default.close(2);
            PrintRecordCount("SecurityPolicy", SecurityPolicyCount);
            pr_default.execute(3);
            SessionHistoryCount = P00045_ASessionHistoryCount[0];
            pr_default.close(3);
            PrintRecordCount("SessionHistory", SessionHistoryCount);
            pr_default.execute(4);
            UserCount = P00056_AUserCount[0];
            pr_default.close(4);
            PrintRecordCount("User", UserCount);
            pr_default.execute(5);
            EventSuscriptionCount = P00067_AEventSuscriptionCount[0];
            pr_default.close(5);
            PrintRecordCount("EventSuscription", EventSuscriptionCount);
         }
      }

      /// <summary>
      /// Returns true without querying when MustRunCheck is false. Otherwise it rejects the run if
      /// any column about to be added, or the table about to be created, is already present.
      /// </summary>
      private bool PreviousCheck( )
      {
         if ( ! MustRunCheck( ) )
         {
            return true ;
         }
         sSchemaVar = "gam";
         // Checks stop at the first conflict. If SesEndedByOtherLogin exists, only that message is
         // set and the remaining columns are not examined.
         if ( ColumnExist("Session", sSchemaVar, "SesEndedByOtherLogin") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesEndedByOtherLogin", "Session"}));
            return false ;
         }
         if ( ColumnExist("Session", sSchemaVar, "SesOTPExpire") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesOTPExpire", "Session"}));
            return false ;
         }
         if ( ColumnExist("Session", sSchemaVar, "SesOTP") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesOTP", "Session"}));
            return false ;
         }
         if ( ColumnExist("Session", sSchemaVar, "SesIdToken") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesIdToken", "Session"}));
            return false ;
         }
         if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisEndedByOtherLogin") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesHisEndedByOtherLogin", "SessionHistory"}));
            return false ;
         }
         if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisIdToken") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"SesHisIdToken", "SessionHistory"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserLastFailedLoginAttempt") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserLastFailedLoginAttempt", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserFailedLoginAttempts") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserFailedLoginAttempts", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserOTPFailedAttempts") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserOTPFailedAttempts", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserOTPLastDateRequestCode") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserOTPLastDateRequestCode", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserOTPDailyNumberCodes") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserOTPDailyNumberCodes", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserOTPLastLockedDate") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserOTPLastLockedDate", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserOTPNumberLocked") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserOTPNumberLocked", "User"}));
            return false ;
         }
         if ( ColumnExist("User", sSchemaVar, "UserEnableTwoFactorAuth") )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_column_exist", new   object[]  {"UserEnableTwoFactorAuth", "User"}));
            return false ;
         }
         // The table is checked last. A leftover SysConnectionConfig fails the check instead of
         // being replaced, although CreateSysConnectionConfig has its own replace path.
         if ( tableexist("SysConnectionConfig", sSchemaVar) )
         {
            SetCheckError(GXResourceManager.GetMessage("GXM_table_exist", new   object[]  {"SysConnectionConfig"}));
            return false ;
         }
         return true ;
      }

      /// <summary>
      /// Returns true if either catalog query, cursor 6 or cursor 7, yields at least one row for
      /// the given table and schema. Both queries always run, even when the first one already found
      /// a match.
      /// </summary>
      private bool tableexist( string sTableName ,
                               string sMySchemaName )
      {
         bool returnValue = false;
         pr_default.execute(6, new Object[] {sTableName, sMySchemaName});
         // Reads rows while the cursor status is not 101. Any row sets the result to true, and the
         // copied fields are not used afterwards.
         while ( (pr_default.getStatus(6) != 101) )
         {
            tablename = P00078_Atablename[0];
            ntablename = P00078_ntablename[0];
            schemaname = P00078_Aschemaname[0];
            nschemaname = P00078_nschemaname[0];
            returnValue = true;
            pr_default.readNext(6);
         }
         // Cursor 6 is closed before cursor 7 is opened, so the two are never open at the same
         // time.
         pr_default.close(6);
         pr_default.execute(7, new Object[] {sTableName, sMySchemaName});
         while ( (pr_default.getStatus(7) != 101) )
         {
            tablename = P00089_Atablename[0];
            ntablename = P00089_ntablename[0];
            schemaname = P00089_Aschemaname[0];
            nschemaname = P00089_nschemaname[0];
            returnValue = true;
            pr_default.readNext(7);
         }
         pr_default.close(7);
         return returnValue ;
      }

      /// <summary>
      /// Returns true when cursor 8 yields any row. The table, schema and column names are passed
      /// as the cursor's parameters in that order.
      /// </summary>
      private bool ColumnExist( string sTableName ,
                                string sMySchemaName ,
                                string sMyColumnName )
      {
         bool returnValue = false;
         pr_default.execute(8, new Object[] {sTableName, sMySchemaName, sMyColumnName});
         while ( (pr_default.getStatus(8) != 101) )
         {
            tablename = P000910_Atablename[0];
            ntablename = P000910_ntablename[0];
            schemaname = P000910_Aschemaname[0];
            nschemaname = P000910_nschemaname[0];
            columnname = P000910_Acolumnname[0];
            ncolumnname = P000910_ncolumnname[0];
            attrelid = P000910_Aattrelid[0];
            nattrelid = P000910_nattrelid[0];
            oid = P000910_Aoid[0];
            noid = P000910_noid[0];
            relname = P000910_Arelname[0];
            nrelname = P000910_nrelname[0];
            returnValue = true;
            pr_default.readNext(8);
         }
         pr_default.close(8);
         return returnValue ;
      }

      /// <summary>
      /// Registers the seven blocks by number and method name. Each string must match a public
      /// method of this class, so renaming a method means updating its string, and the numbers pair
      /// with the SetMsg ids in SetPrecedencetables.
      /// </summary>
      private void ExecuteOnlyTablesReorganization( )
      {
         ReorgExecute.RegisterBlockForSubmit( 1 , "ReorganizeRepository", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 2 , "ReorganizeSession", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 3 , "ReorganizeSecurityPolicy", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 4 , "ReorganizeSessionHistory", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 5 , "ReorganizeUser", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 6 , "CreateSysConnectionConfig", new object[0]);
         ReorgExecute.RegisterBlockForSubmit( 7 , "ReorganizeEventSuscription", new object[0]);
      }

      private void ExecuteOnlyRisReorganization( )
      {
      }

      /// <summary>
      /// Both registration steps complete before SubmitAll is called.
      /// </summary>
      private void ExecuteTablesReorganization( )
      {
         ExecuteOnlyTablesReorganization();
         ExecuteOnlyRisReorganization();
         ReorgExecute.SubmitAll();
      }

      /// <summary>
      /// ExecuteReorganization calls this before ExecuteTablesReorganization, so the messages for
      /// blocks 1 to 7 are set before the blocks are submitted.
      /// </summary>
      private void SetPrecedence( )
      {
         SetPrecedencetables();
         SetPrecedenceris();
      }

      private void SetPrecedencetables( )
      {
         // Block 6 is announced with GXM_filecrea because it creates a table; the other six blocks
         // use GXM_fileupdate.
         SetMsg(1, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"Repository", ""}));
         SetMsg(2, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"Session", ""}));
         SetMsg(3, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"SecurityPolicy", ""}));
         SetMsg(4, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"SessionHistory", ""}));
         SetMsg(5, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"User", ""}));
         SetMsg(6, GXResourceManager.GetMessage("GXM_filecrea", new   object[]  {"SysConnectionConfig", ""}));
         SetMsg(7, GXResourceManager.GetMessage("GXM_fileupdate", new   object[]  {"EventSuscription", ""}));
      }

      private void SetPrecedenceris( )
      {
      }

      /// <summary>
      /// Counts are printed first. When PrintOnlyRecordCount is true the method stops there and
      /// leaves the schema unchanged; otherwise messages are set and the blocks are registered and
      /// submitted.
      /// </summary>
      private void ExecuteReorganization( )
      {
         if ( ( ErrCode == 0 ) )
         {
            TablesCount( ) ;
            if ( ! PrintOnlyRecordCount( ) )
            {
               FirstActions( ) ;
               SetPrecedence( ) ;
               ExecuteTablesReorganization( ) ;
            }
         }
      }

      public void UtilsCleanup( )
      {
         cleanup();
      }

      /// <summary>
      /// Overrides the base cleanup, and UtilsCleanup exposes this publicly.
      /// </summary>
      public override void cleanup( )
      {
         CloseOpenCursors();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Resets the scratch fields and allocates every buffer array before building pr_default. The
      /// table passed to DataStoreProvider holds references to these arrays, so a field later
      /// pointed at a new array would no longer be the one linked to its cursor.
      /// </summary>
      public override void initialize( )
      {
         scmdbuf = "";
         P00012_ARepositoryCount = new int[1] ;
         P00023_ASessionCount = new int[1] ;
         P00034_ASecurityPolicyCount = new int[1] ;
         P00045_ASessionHistoryCount = new int[1] ;
         P00056_AUserCount = new int[1] ;
         P00067_AEventSuscriptionCount = new int[1] ;
         sSchemaVar = "";
         tablename = "";
         ntablename = false ;
         schemaname = "";
         nschemaname = false ;
         P00078_Atablename = new string[] {""} ;
         P00078_ntablename = new bool[] {false} ;
         P00078_Aschemaname = new string[] {""} ;
         P00078_nschemaname = new bool[] {false} ;
         P00089_Atablename = new string[] {""} ;
         P00089_ntablename = new bool[] {false} ;
         P00089_Aschemaname = new string[] {""} ;
         P00089_nschemaname = new bool[] {false} ;
         columnname = "";
         ncolumnname = false ;
         attrelid = "";
         nattrelid = false ;
         oid = "";
         noid = false ;
         relname = "";
         nrelname = false ;
         P000910_Atablename = new string[] {""} ;
         P000910_ntablename = new bool[] {false} ;
         P000910_Aschemaname = new string[] {""} ;
         P000910_nschemaname = new bool[] {false} ;
         P000910_Acolumnname = new string[] {""} ;
         P000910_ncolumnname = new bool[] {false} ;
         P000910_Aattrelid = new string[] {""} ;
         P000910_nattrelid = new bool[] {false} ;
         P000910_Aoid = new string[] {""} ;
         P000910_noid = new bool[] {false} ;
         P000910_Arelname = new string[] {""} ;
         P000910_nrelname = new bool[] {false} ;
         // The position in the outer array is the cursor number: entry 0 holds the Repository
         // count buffer, entry 6 the two arrays tableexist reads, and entry 8 the six arrays
         // ColumnExist reads. Inserting or reordering entries changes which buffer each execute
         // call above is paired with.
         pr_default = new DataStoreProvider(context, new reorg__default(),
            new Object[][] {
                new Object[] {
               P00012_ARepositoryCount
               }
               , new Object[] {
               P00023_ASessionCount
               }
               , new Object[] {
               P00034_ASecurityPolicyCount
               }
               , new Object[] {
               P00045_ASessionHistoryCount
               }
               , new Object[] {
               P00056_AUserCount
               }
               , new Object[] {
               P00067_AEventSuscriptionCount
               }
               , new Object[] {
               P00078_Atablename, P00078_Aschemaname
               }
               , new Object[] {
               P00089_Atablename, P00089_Aschemaname
               }
               , new Object[] {
               P000910_Atablename, P000910_Aschemaname, P000910_Acolumnname, P000910_Aattrelid, P000910_Aoid, 
               P000910_Arelname
               }
            }
         );
      }
   }
}
