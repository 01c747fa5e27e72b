/*
 * Describes one file to update: its name, version, operation, update type and outcome.
 */
namespace JSON.GTA.Update.Core
{
    public class FileSetting
    {
        public string FileName { get; set; }

        public UpdateOperation Operation;

        public UpdateType UpdateType;

        public string Version { get; set; }

        public bool Result { get; set; }
    }
}
