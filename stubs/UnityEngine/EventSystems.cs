// Stand-in for Unity's UnityEngine.EventSystems namespace, which UI_Canvas imports and does not use.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
