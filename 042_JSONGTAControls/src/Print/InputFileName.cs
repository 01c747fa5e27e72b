/*
 * Shows an open or save dialog for .frx report files and passes the chosen path out through
 * fileName, returning true only when the user confirms. The starting folder comes from
 * FastReport's stored FilePath setting when no file is given, otherwise from the given file's own
 * directory.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace JSON.GTA.Controls.Print
{
    public static class InputFileName
    {
        public static bool GetFileName(Window owner, out string fileName, string initFile, bool forLoad = false)
        {
            FileDialog dlg = forLoad ? (FileDialog)new OpenFileDialog() : new SaveFileDialog();
            dlg.RestoreDirectory = true;
            dlg.Filter = FastReport.Designer.DesignerLang.Get("lang22") + "|*.frx";
            if (initFile == null)
            {
                dlg.InitialDirectory = FastReport.Utils.Config.ApplicationSettings.BaseKey.GetValue("FilePath") as string;
            }
            else
            {
                dlg.FileName = initFile;
                // A file name equal to FastReport's default report name is still offered as the
                // suggested name but gives no starting folder.
                if (initFile != FastReport.Utils.Res.Get("Designer,DefaultName"))
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(initFile);
            }
            if (forLoad)
            {
                if (dlg.ShowDialog(System.Windows.Application.Current.MainWindow.GetIWin32Window()) != DialogResult.OK)
                {
                    fileName = null;
                    return false;
                }
                fileName = dlg.FileName;
                return true;
            }
            else
            {
                // DefaultExt adds .frx when the typed name has no extension, and OverwritePrompt
                // asks before an existing file is replaced.
                dlg.DefaultExt = "frx";
                dlg.CheckPathExists = true;
                ((SaveFileDialog)dlg).OverwritePrompt = true;
                if (dlg.ShowDialog(System.Windows.Application.Current.MainWindow.GetIWin32Window()) != DialogResult.OK)
                {
                    fileName = null;
                    return false;
                }
                fileName = dlg.FileName;
                return true;
            }
        }
    }
}
