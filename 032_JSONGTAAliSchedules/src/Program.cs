/*
 * Entry point that points the application domain's configuration at JSON.GTA.View.exe.config
 * beside the executable, then runs Excutor on the task file named by the first argument. Any
 * exception is appended to that same file, with its stack trace and one level of inner exception.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.Libraries.TaskService.Extension;
using JSON.Libraries.TaskService.Task;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace JSON.GTA.Ali.Schedules
{
    class Program
    {
         static void Main(string[] args)
        {

             try
            {
                AppContext.ExecFile = Assembly.GetExecutingAssembly().GetFiles()[0].Name;
                string currentdir = Path.GetDirectoryName(AppContext.ExecFile);
                // Set before Excutor runs, so configuration reads during execution use this file.
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", System.IO.Path.Combine(currentdir, "JSON.GTA.View.exe.config"));
                Excutor excutor = new Excutor();
                excutor.Excute(args[0]);
            }
            catch(Exception e)
            {
                var builder = new StringBuilder();
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine).Append(e.Message).Append(Environment.NewLine).Append(e.StackTrace);
                if (e.InnerException != null)
                {
                    builder.Append(Environment.NewLine).Append(e.InnerException.Message).Append(Environment.NewLine).Append(e.InnerException.StackTrace);
                }
                // The error text begins with two newlines, so it starts on a fresh line after the
                // file's existing content.
                File.AppendAllText(args[0],builder.ToString());
            }          
        }
       
    }
}
