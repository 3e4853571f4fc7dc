// Stand-in for the Windows Phone SDK's device connectivity library (no device can be had here):
// an item of an app's isolated store on the device.
namespace Microsoft.SmartDevice.Connectivity
{
    public class RemoteFileInfo
    {
        private readonly bool isDirectory;

        public RemoteFileInfo(string name, bool isDirectory)
        {
            Name = name;
            this.isDirectory = isDirectory;
        }

        /// <summary>
        /// The item's path on the device, inside the isolated store, with '\' between its parts.
        /// </summary>
        public string Name { get; private set; }

        public bool IsDirectory()
        {
            return isDirectory;
        }
    }
}
