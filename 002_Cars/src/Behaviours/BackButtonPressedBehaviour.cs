/*
 * Runs back-button handling from the Escape key. A release after a press calls and removes the
 * most recently added listener, so the last listener added is served first and each listener fires
 * once. When no listeners are left, the default listener is called instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;

namespace Behaviours
{
    public class BackButtonPressedBehaviour : LazySingletonBehaviour<BackButtonPressedBehaviour>, IActionListenable
    {
        private readonly Stack<Action> _consumers = new Stack<Action>();

        private Action _defaultListener;
        private bool _backKeyPressed;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _backKeyPressed = true;
            }
            else if (Input.GetKeyUp(KeyCode.Escape) && _backKeyPressed)
            {
                // An empty stack falls through to the default listener, which is invoked directly
                // and so must be set first.
                if (_consumers.Count > 0)
                {
                    Action action = _consumers.Pop();
                    action();
                }
                else
                {
                    _defaultListener();
                }
            }
        }

        public void AddActionListener(Action action)
        {
            _consumers.Push(action);
        }

        public void RemoveActionListener(Action action)
        {
            // A stack enumerates from top to bottom, so the list is reversed before pushing back
            // to keep the order: bottom A,B,C top without B becomes A,C with C on top. Every equal
            // delegate is removed.
            var kept = _consumers.Where(consumer => consumer != action).Reverse().ToList();
            _consumers.Clear();
            kept.ForEach(_consumers.Push);
        }

        public Action PopActionListener()
        {
            return _consumers.Count > 0 ? _consumers.Pop() : null;
        }

        public void SetDefaultActionListener(Action action)
        {
            _defaultListener = action;
        }
    }
}
