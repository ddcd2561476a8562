/*
 * The custom properties of a Tiled map, layer or tile, read from a <properties> element, in file
 * order. Names are looked up without regard to case. Values convert to int and bool the
 * way Tiled writes them, with 0 and false for a missing or unreadable value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace X_UniTMX
{
    public class PropertyCollection : IEnumerable<Property>
    {
        private List<Property> _list = new List<Property>();
        private Dictionary<string, Property> _byName = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase);

        public PropertyCollection()
        {
        }

        /// <summary>
        /// Reads the &lt;property&gt; children of a &lt;properties&gt; element; a value may stand in
        /// the value attribute or, for multi-line text, in the element's text.
        /// </summary>
        public PropertyCollection(XmlNode propertiesNode)
        {
            foreach (XmlNode node in propertiesNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Name != "property")
                    continue;
                string name = Attr(node, "name");
                if (name == null)
                    continue;
                string value = Attr(node, "value");
                if (value == null)
                    value = node.InnerText;
                Add(new Property(name, Attr(node, "type"), value));
            }
        }

        public Property this[string name]
        {
            get
            {
                Property p;
                return _byName.TryGetValue(name, out p) ? p : null;
            }
        }

        public void Add(Property property)
        {
            Property old;
            if (_byName.TryGetValue(property.Name, out old))
                _list.Remove(old);
            _list.Add(property);
            _byName[property.Name] = property;
        }

        public bool Contains(string name)
        {
            return _byName.ContainsKey(name);
        }

        public string GetPropertyAsString(string name)
        {
            Property p = this[name];
            return p != null ? p.RawValue : string.Empty;
        }

        public int GetPropertyAsInt(string name)
        {
            Property p = this[name];
            if (p == null)
                return 0;
            int i;
            if (int.TryParse(p.RawValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            float f;
            if (float.TryParse(p.RawValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                return (int)f;
            return 0;
        }

        public bool GetPropertyAsBool(string name)
        {
            Property p = this[name];
            if (p == null)
                return false;
            string v = p.RawValue.Trim();
            return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1";
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        internal static string Attr(XmlNode node, string name)
        {
            if (node.Attributes == null)
                return null;
            XmlAttribute a = node.Attributes[name];
            return a != null ? a.Value : null;
        }
    }
}
