// Stands in for FMOD's Unity integration (namespace FMODUnity): creates event instances, places them; nothing is heard.
using System;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    // Marks a string field as an event path.
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance();
        }

        // The instance takes the object's place at the time of the call.
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidbody)
        {
            instance.set3DAttributes(transform.position.To3DAttributes());
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidbody)
        {
            instance.set3DAttributes(transform.position.To3DAttributes());
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position };
        }
    }
}
