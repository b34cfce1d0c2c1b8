// Stand-in for the runtime's GeneXus.Configuration: only the settings file's name.
namespace GeneXus.Configuration
{
   public static class Config
   {
      /// <summary>
      /// The settings file that DataStoreUtil.LoadDataStores reads; empty until set. A relative
      /// name is read from the current directory.
      /// </summary>
      public static string ConfigFileName = "";
   }
}
