using System.IO;
namespace WindowsClient
{
    static class VelvenoCommon
    {
        // Held open by the first copy until it ends; its lock is what a second copy runs into.
        static FileStream lockFile;

        public static bool IsExeRunning()
        {
            lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "WindowsClient.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                lockFile.Lock(0, 1);
                return false;
            }
            catch (IOException)
            {
                lockFile.Close();
                return true;
            }
        }
    }
}
