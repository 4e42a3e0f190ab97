/*
 * Resolves the program's data folders under one root. The root starts under the common application
 * data folder. If that root has no Definitions folder, it becomes three levels above the working
 * directory. Layouts is then created if it is missing.
 */
using System.IO;

namespace Torrovik.Keyboard.Programmer
{
    class PathManager
    {
        private string _root;

        public PathManager()
        {
            _root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), Path.Combine("GardeTor", "Keyboard Programmer"));
            if (!Directory.Exists(Definitions))
            {
                _root = Directory.GetParent(Directory.GetCurrentDirectory()).Parent.Parent.FullName;
            }
            if (!Directory.Exists(Layouts)) 
            {
                Directory.CreateDirectory(Layouts);
            }
        }

        public string Firmwares => Path.Combine(_root, "Firmwares");

        public string Definitions => Path.Combine(_root, "Definitions");

        public string Layouts => Path.Combine(_root, "Layouts");
    }
}
