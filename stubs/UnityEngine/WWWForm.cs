/* Stand-in for UnityEngine.WWWForm (Unity engine web form): fields posted url-encoded
 * (application/x-www-form-urlencoded), as Unity does when no binary data is added. */
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Fields keep the order they were added in; WWW's constructor posts data, each escaped
    /// name=value joined by '&amp;', with the Content-Type from headers.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var text = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in m_Fields)
                {
                    if (text.Length > 0) text.Append('&');
                    text.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
                }
                return Encoding.UTF8.GetBytes(text.ToString());
            }
        }
    }
}
