/*
 * Deletes a file by path after forcing a garbage collection, silently discarding any exception the
 * deletion raises.
 */
namespace swan
{
    using System.Web.UI.WebControls;
    using System.IO;
    using System;

    class FileHandler
    {

       public static void deleteExistingFile(string filePath)
        {

            //no longer in use
            try
            {
                   // Runs pending finalizers so unreachable objects still holding the file open
                   // can release it first.
                   GC.Collect();
                   GC.WaitForPendingFinalizers();

                   System.IO.File.Delete(filePath);
            }
            catch (Exception)
            { 
            
            }




            
        }

    }
    

   
    
}
