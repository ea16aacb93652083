/*
 * MonoBehaviour that re-raises a named C# event, from a component on a target object, as its own
 * ReceivedEvent. In Awake it finds the component of the chosen type, builds an event registration
 * for it through EventUtils and relays each raised event to subscribers. OnDestroy unregisters.
 * Listeners such as CSharpEventConditionTask can then react to an event picked in the inspector
 * without referring to the source type in code.
 */
using Cars.Utils;
using System;
using System.Reflection;
using TypeReferences;
using UnityEngine;

namespace Cars.SMConditions
{
    public class EventHandlerWrapperBehaviour : MonoBehaviour
    {
        [SerializeField]
        private GameObject _targetObject;
        [SerializeField, HideInInspector, TypeReferences.ClassExtends(typeof(MonoBehaviour), true, Grouping = ClassGrouping.WithEventsByNameSpace)]
        private ClassTypeReference _targetType = typeof(MonoBehaviour);
        [HideInInspector, SerializeField]
        private bool _passthroughSender = true;
        [HideInInspector, SerializeField]
        private string _eventName;
        [HideInInspector, SerializeField]
        private string _propertyName;
        [HideInInspector, SerializeField]
        private Component _cachedInstance;
        [SerializeField, HideInInspector]
        private bool _shouldPassProperty;
        [SerializeField, HideInInspector]
        private int _eventIndex;
        [HideInInspector, SerializeField]
        private int _propertyIndex;
        [SerializeField, HideInInspector]
        private int _typeIndex;
        /// <summary>
        /// Created in Awake and used by OnDestroy to detach from the source event.
        /// </summary>
        private IEventRegistration _cachedInfo;
        public GameObject TargetObject
        {
            get { return _targetObject; }
            set { _targetObject = value; }
        }
        public string EventName { get { return _eventName; } }

        public string PropertyName { get { return _propertyName; } }

        public Component CachedInstance
        {
            get { return _cachedInstance; }
            set { _cachedInstance = value; }
        }
        private event EventHandler<EventArgs> ReceivedEventHandler_;

        public event EventHandler<EventArgs> ReceivedEvent
        {
            add { ReceivedEventHandler_ += value; }
            remove { ReceivedEventHandler_ -= value; }
        }
        private void Awake()
        {
            var type = _targetType.Type;
            // Awake overwrites any serialized CachedInstance with the component found now. If the
            // target object has no component of that type, GetComponent returns null and null is
            // passed on to the registration.
            _cachedInstance = _targetObject.GetComponent(type);
            _cachedInfo = EventUtils.CreateEventRegistration(_eventName, _cachedInstance, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            _cachedInfo.ReceivedEvent += _cachedInfo_ReceivedEvent;
        }

        private void _cachedInfo_ReceivedEvent(object sender, EventArgs e)
        {
            // With passthrough on, listeners see the original event source as the sender;
            // otherwise they see this wrapper.
            if (_passthroughSender)
            {
                EventHandlerExtensions.Raise(ReceivedEventHandler_, sender, e);
            }
            else
            {
                EventHandlerExtensions.Raise(ReceivedEventHandler_, this, e);
            }

        }

        private void Unregister()
        {
            _cachedInfo.Unregister();
        }

        private void OnDestroy()
        {
            Unregister();
        }
    }
}
