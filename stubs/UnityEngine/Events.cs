// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners are really kept and invoked. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Serialized with the object that holds it; the listeners added at run time are not, so a copy
    // made by Instantiate starts with none.
    [System.Serializable]
    public partial class UnityEvent
    {
        [System.NonSerialized]
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        // Calls every listener in the order added; a listener added or removed during the call takes effect next time.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
