/*
 * Keeps the map's tab buttons and the stored GPS state in step. On Start it indexes the tabs by
 * state, listens for each tab turning on, and turns on the tab for the stored state. A tab turned
 * on by the user writes its state back to the data container. SetActiveState does the same from
 * code by turning on the tab and then storing the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.UI.DriveScene {
    public class GpsStateControllerBehaviour : MonoBehaviour {
        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneStateManager;
        [SerializeField]
        private GpsTab[] _tabs;

        /// <summary>
        /// Keyed by GpsState; a state listed twice in the inspector makes Add throw. Every state
        /// that can be stored or passed to SetActiveState needs an entry, or the indexer throws.
        /// </summary>
        private Dictionary<GpsState, TabStateBehaviour> _tabLookup = new Dictionary<GpsState, TabStateBehaviour>();

        // Use this for initialization
        void Start() {
            for(int i = 0; i < _tabs.Length; i++) {
                _tabLookup.Add(_tabs[i].State, _tabs[i].Tab);
                _tabs[i].Tab.TurnedOn += Handle_TurnedOn;
            }
            _tabLookup[_driveSceneStateManager.GpsState].TurnOn();
        }

        public void SetActiveState(GpsState _state) {
            _tabLookup[_state].TurnOn();
            _driveSceneStateManager.GpsState = _state;
        }

        void Handle_TurnedOn(object sender, EventArgs e) {
            // Finds the state for the tab by reference comparison with each inspector entry.
            TabStateBehaviour tab = sender as TabStateBehaviour;
            for(int i = 0; i < _tabs.Length; i++) {
                if(tab == _tabs[i].Tab) {
                    _driveSceneStateManager.GpsState = _tabs[i].State;
                }
            }
        }

        private void OnDestroy() {
            for(int i = 0; i < _tabs.Length; i++) {
                if(_tabs[i].Tab != null) {
                    _tabs[i].Tab.TurnedOn -= Handle_TurnedOn;
                }
            }
        }

        [Serializable]
        class GpsTab {
            [SerializeField]
            private GpsState _state;
            [SerializeField]
            private TabStateBehaviour _tab;

            public GpsState State {
                get {
                    return _state;
                }
            }

            public TabStateBehaviour Tab {
                get {
                    return _tab;
                }
            }

        }
    }
}
