/*
 * Describes one keyboard by path, name and serial number; DisplayName is rebuilt on each read as
 * "Name (SerialNumber)".
 */
namespace Torrovik.Keyboard.Programmer
{
    public class KeyboardItem
    {
        public KeyboardItem(string path, string name, string serialnumber)
        {
            Path = path;
            Name = name;
            SerialNumber = serialnumber;
        }
        public string Path { get; set; }
        public string Name { get; set;}
        public string SerialNumber { get; set; }

        public string DisplayName => $"{Name} ({SerialNumber})";
    }
}
