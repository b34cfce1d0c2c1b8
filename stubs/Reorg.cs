// Stand-in for the runtime's GeneXus.Reorg: the base of a reorganization step, its options from the
// command line, its log, and the blocks that it registers and submits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GeneXus.Application;
namespace GeneXus.Reorg
{
   public class GXReorganization
   {
      // One run's lines, shared by the program and the step that it starts.
      private static ArrayList log = new ArrayList();
      public IGxContext context ;
      public bool IsMain ;
      public ReorgExecute ReorgExecute ;

      /// <summary>
      /// A new step starts a new run's log; a list handed back by an earlier run stays as it was.
      /// </summary>
      public GXReorganization( )
      {
         log = new ArrayList();
         ReorgExecute = new ReorgExecute(this);
      }

      public ArrayList ReorgLog
      {
         get
         {
            return log ;
         }
      }

      public virtual void initialize( )
      {
      }

      public virtual void cleanup( )
      {
      }

      public virtual void ExecForm( )
      {
      }

      private static bool HasOption( string option )
      {
         return Array.IndexOf(Environment.GetCommandLineArgs(), option) > 0 ;
      }

      public bool MustRunCheck( )
      {
         return ! HasOption("-nocheck") ;
      }

      public bool IsResumeMode( )
      {
         return HasOption("-resume") ;
      }

      public bool PrintOnlyRecordCount( )
      {
         return HasOption("-recordcount") ;
      }

      public void AddMsg( string msg )
      {
         Console.WriteLine(msg);
         log.Add(msg);
      }

      public void PrintRecordCount( string table ,
                                    int count )
      {
         AddMsg(table + ": " + count + " records");
      }

      public void SetMsg( int block ,
                          string msg )
      {
         ReorgExecute.Messages[block] = msg;
      }

      public void SetCheckError( string msg )
      {
         AddMsg(msg);
         Environment.ExitCode = 1;
      }

      public void NotifyEnd( )
      {
         AddMsg("Reorganization ended");
      }

      public void NotifyError( )
      {
         AddMsg("Reorganization failed with an error");
         Environment.ExitCode = 1;
      }

      public bool IsBadImageFormatException( Exception e )
      {
         return e is BadImageFormatException ;
      }
   }

   public class ReorgExecute
   {
      protected GXReorganization step ;
      protected SortedDictionary<int, KeyValuePair<string, object[]>> blocks = new SortedDictionary<int, KeyValuePair<string, object[]>>();
      internal Dictionary<int, string> Messages = new Dictionary<int, string>();

      public ReorgExecute( GXReorganization step )
      {
         this.step = step;
      }

      public void RegisterBlockForSubmit( int block ,
                                          string methodName ,
                                          object[] args )
      {
         blocks[block] = new KeyValuePair<string, object[]>(methodName, args);
      }

      /// <summary>
      /// Runs the blocks in number order, each after its message. An exception from a block leaves
      /// as it was thrown, not wrapped by reflection.
      /// </summary>
      public void SubmitAll( )
      {
         foreach ( KeyValuePair<int, KeyValuePair<string, object[]>> block in blocks )
         {
            step.AddMsg(Messages[block.Key]);
            step.GetType().GetMethod(block.Value.Key).Invoke(step, BindingFlags.DoNotWrapExceptions, null, block.Value.Value, null);
         }
      }
   }
}
