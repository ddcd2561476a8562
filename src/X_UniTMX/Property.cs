/*
 * One custom property of a Tiled map, layer or tile: its name, its type as Tiled wrote it
 * ("string" when none) and its raw text value.
 */
namespace X_UniTMX
{
    public class Property
    {
        public string Name;
        public string Type;
        public string RawValue;

        public Property(string name, string type, string rawValue)
        {
            Name = name;
            Type = string.IsNullOrEmpty(type) ? "string" : type;
            RawValue = rawValue ?? string.Empty;
        }
    }
}
