/* Stand-in for UnityEngine.AddComponentMenu (Unity engine attribute): where a component is listed in the editor's menu. */
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        readonly string m_ComponentMenu;

        public AddComponentMenu(string menuName)
        {
            m_ComponentMenu = menuName;
        }
    }
}
