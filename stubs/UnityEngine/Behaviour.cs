/*
 * Stand-in for UnityEngine.Behaviour: a component that can be switched on and off. Switching it
 * on or off on an active object runs OnEnable / OnDisable (Engine).
 */
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Engine.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !destroyed && (object)gameObjectRef != null && gameObjectRef.activeInHierarchy; }
        }
    }
}
