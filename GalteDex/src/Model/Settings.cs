/*
 * Loads Settings from a file through the base class's generic loader, hiding the base Load.
 */
using MinoDor.Model;

namespace GalteDex.Model
{
    public class Settings : BaseSettings
    {
        public static new Settings Load(string filePath) => Load<Settings>(filePath);
    }
}
