/*
 * A layer of a Tiled map: its name, its size, whether it is visible, its opacity and its custom
 * properties (null when it has none). A name ending in a number, such as "Main 1" or "Main_2", is
 * split into NameWithoutIndex ("Main") and Index (1); a name without a number has Index 0.
 */
namespace X_UniTMX
{
    public abstract class Layer
    {
        public string Name;
        public string NameWithoutIndex;
        public int Index;
        public int Width;
        public int Height;
        public bool Visible = true;
        public float Opacity = 1f;
        public PropertyCollection Properties;

        protected Layer(string name, int width, int height)
        {
            Name = name ?? string.Empty;
            Width = width;
            Height = height;
            SplitName(Name, out NameWithoutIndex, out Index);
        }

        public bool HasProperty(string name)
        {
            return Properties != null && Properties.Contains(name);
        }

        public string GetPropertyAsString(string name)
        {
            return Properties != null ? Properties.GetPropertyAsString(name) : string.Empty;
        }

        public int GetPropertyAsInt(string name)
        {
            return Properties != null ? Properties.GetPropertyAsInt(name) : 0;
        }

        public static void SplitName(string name, out string baseName, out int index)
        {
            int end = name.Length;
            while (end > 0 && char.IsDigit(name[end - 1]))
                end--;
            if (end == name.Length || end == 0)
            {
                baseName = name.Trim();
                index = 0;
                return;
            }
            index = int.Parse(name.Substring(end));
            baseName = name.Substring(0, end).TrimEnd(' ', '_', '-', '.');
        }
    }
}
