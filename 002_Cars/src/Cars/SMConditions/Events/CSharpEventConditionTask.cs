/*
 * Condition that passes when an EventHandlerWrapperBehaviour raises its ReceivedEvent. When saving
 * is enabled, it first copies one property of the event's argument object into a blackboard
 * variable. At init it uses reflection to find the args type and the property type, and creates
 * the variable if needed; each event then reads the property and stores its value.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using System.Reflection;
using TypeReferences;
using UnityEngine;

namespace Cars.SMConditions.Events
{
    public class CSharpEventConditionTask : ConditionTask
    {
        public BBParameter<EventHandlerWrapperBehaviour> EventWrapper;

        public bool _shouldSaveParameterValue;

        private EventHandlerWrapperBehaviour _wrapper;

        [SerializeField]
        private Type _argsType;
        [SerializeField]
        private Type _parameterType;
        [SerializeField]
        private Variable _saveAsVariable;

        protected override string OnInit()
        {
            _wrapper = EventWrapper.value;
            SetupReflectiveValues();
            EventWrapper.value.ReceivedEvent += Value_ReceivedEvent;
            return base.OnInit();
        }

        private void SetupReflectiveValues()
        {
            if (_argsType == null && _shouldSaveParameterValue)
            {
                // The second parameter of the event delegate's Invoke is taken as the args type,
                // so the event needs a (sender, args) style signature. The property lookup gives
                // null when no property has that name.
                _argsType = EventWrapper.value.CachedInstance.GetType().GetEvent(EventWrapper.value.EventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .EventHandlerType.GetMethod("Invoke", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetParameters()[1].ParameterType;
                _parameterType = _argsType.GetProperty(EventWrapper.value.PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)?.PropertyType;
            }

            if (_shouldSaveParameterValue && !string.IsNullOrEmpty(EventWrapper.value.PropertyName) && _parameterType != null)
            {
                // For event Ended and property ResolutionCode, the variable is named
                // Ended_ResolutionCode.
                string savedVariableName = EventWrapper.value.EventName + "_" + EventWrapper.value.PropertyName;

                if (_saveAsVariable == null)
                {
                    _saveAsVariable = ownerSystem.blackboard.AddVariable(savedVariableName, _parameterType);
                }
            }
        }

        private void Value_ReceivedEvent(object sender, EventArgs e)
        {
            if (_shouldSaveParameterValue && _saveAsVariable != null)
            {
                PropertyInfo propertyInfo = _argsType.GetProperty(_wrapper.PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                object eventParameterValue = propertyInfo.GetValue(e, BindingFlags.GetProperty, null, null, null);
                _saveAsVariable.value = eventParameterValue;
                ownerSystem.blackboard.SetValue(_saveAsVariable.name, _saveAsVariable.value);
            }

            // This fires whether or not a value was saved. OnCheck always returns false, so this
            // is the only way the condition passes.
            YieldReturn(true);
        }

        protected override bool OnCheck()
        {
            return false;
        }
    }
}
