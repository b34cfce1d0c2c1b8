/*
 * Runs reorg's execute, reports success or failure through the base class and returns the
 * collected log; Main and ExecForm both go through execute.
 */
namespace Jalnora.Security.API
{
   using GeneXus.Reorg;

   public class reorganization : GXReorganization
   {
      public static void Main( )
      {
         new reorganization().execute() ;
      }

      public System.Collections.ArrayList execute( )
      {
         // A config file name that is already set is kept; client.exe.config is used only when
         // none is set.
         if (GeneXus.Configuration.Config.ConfigFileName.Length==0)
            GeneXus.Configuration.Config.ConfigFileName = "client.exe.config";
         try
         {
            new reorg().execute();
            NotifyEnd();
         }
         catch ( System.Exception exception )
         {
            if (IsBadImageFormatException(exception))
            {
               // Bad image format errors propagate instead of being logged.
               throw;
            }
            NotifyError();
            AddMsg( exception.Message );
         }
         return ReorgLog;
      }

      public override void ExecForm( )
      {
         execute();
      }
   }
}
