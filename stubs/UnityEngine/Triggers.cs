// Stand-in for the engine's trigger messages: the host reports that a collider stays inside a trigger, and the
// trigger's behaviours get OnTriggerStay, as the engine's physics would send it. Not the engine's code.
namespace UnityEngine
{
    public static partial class Physics
    {
        // Host-facing: other stays inside trigger; OnTriggerStay(Collider) on each behaviour of the trigger's object that has one.
        public static void ReportTriggerStay(Collider trigger, Collider other)
        {
            foreach (MonoBehaviour mb in trigger.gameObject.GetComponents<MonoBehaviour>())
            {
                for (System.Type t = mb ? mb.GetType() : null; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    System.Reflection.MethodInfo m = t.GetMethod("OnTriggerStay", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(mb, new object[] { other });
                        }
                        catch (System.Reflection.TargetInvocationException e)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                        break;
                    }
                }
            }
        }
    }
}
