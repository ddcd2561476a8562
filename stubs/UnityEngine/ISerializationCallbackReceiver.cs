/* Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine serialization): JsonUtility calls
 * OnBeforeSerialize before it writes an object's fields and OnAfterDeserialize after it has read them. */
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
