/*
 * Component that wraps one ModulePresentation and configures it from the Inspector. In Awake it
 * first hands over the assigned factory, then registers preconditions, start and end conditions,
 * and start and end runnables. It re-raises the presentation's Started and Ended events with
 * itself as sender. The presentation is created lazily through the ModulePresentation property,
 * which also subscribes the forwarding handlers. Dispose, run from OnDestroy, unsubscribes those
 * handlers and disposes the presentation.
 */
using System;
using ConditionsV2;
using Runnables;
using UnityEngine;

namespace ModulePresentationV2
{
	public class ModulePresentationBehaviour : MonoBehaviour, IModulePresentation, IDisposable
	{
		private ModulePresentation _modulePresenter;

		[SerializeField] private AbstractModuleFactoryBehaviour _moduleFactoryBehaviour;
		private IModuleFactory _moduleFactory;

		[SerializeField] private AbstractPassiveConditionBehaviour[] _preconditions;

		[SerializeField] private AbstractActiveConditionBehaviour[] _startConditions;
		[SerializeField] private AbstractActiveConditionBehaviour[] _endConditions;

		[SerializeField] private AbstractRunnableBehaviour[] _startRunnables;
		[SerializeField] private AbstractRunnableBehaviour[] _endRunnables;

		public ModulePresentation ModulePresentation
		{
			get
			{
				// Creates the presentation on first access using whatever factory is set at that
				// moment. Setting ModuleFactory later pushes the new factory onto the existing
				// presentation.
				_modulePresenter =
					_modulePresenter != null ? _modulePresenter : GetNewModulePresentation ();
				return _modulePresenter;
			}
		}

		public IModuleFactory ModuleFactory
		{
			get
			{
				return _moduleFactory;
			}
			set
			{
				_moduleFactory = value;
				// Reading the property creates the presentation if none exists yet, so this check
				// passes once the getter returns.
				if (ModulePresentation != null)
					ModulePresentation.ModuleFactory = _moduleFactory;
			}
		}

		public bool IsShowing
		{
			get
			{
				// Reads the field directly, so it needs the presentation to have been created
				// already, for example by Awake.
				return _modulePresenter.IsShowing;
			}
		}

		private void Awake()
		{
			// The factory is set first so the presentation is created with it. With no factory
			// behaviour assigned, AddPreConditions creates the presentation with a null factory.
			if (_moduleFactoryBehaviour != null)
				ModuleFactory = _moduleFactoryBehaviour;
			AddConditions ();
			AddRunnables ();
		}

		private void AddConditions()
		{
			AddPreConditions ();
			AddStartConditions ();
			AddEndConditions ();
		}

		private void AddPreConditions()
		{
			// An unassigned array is skipped. Each element is passed on as it is, in array order.
			if (_preconditions != null) {
				foreach (var condition in _preconditions) {
					ModulePresentation.AddPrecondition (condition);
				}
			}
		}
		
		private void AddStartConditions()
		{
			if (_startConditions != null) {
				foreach (var condition in _startConditions) {
					ModulePresentation.AddStartCondition (condition);
				}
			}
		}
		
		private void AddEndConditions()
		{
			if (_endConditions != null) {
				foreach (var condition in _endConditions) {
					ModulePresentation.AddEndCondition (condition);
				}
			}
		}

		public void AddPrecondition(ICondition precondition)
		{
			// The public adders, StartPresentation and End use the field, not the property. They
			// therefore rely on the presentation existing already.
			_modulePresenter.AddPrecondition (precondition);
		}

		public void AddStartCondition(IActiveCondition condition)
		{
			_modulePresenter.AddStartCondition (condition);
		}

		public void AddEndCondition(IActiveCondition condition)
		{
			_modulePresenter.AddEndCondition (condition);
		}

		
		public void StartPresentation()
		{
			_modulePresenter.StartPresentation ();
		}
		
		public void End(int resolutionCode)
		{
			_modulePresenter.End (resolutionCode);
		}
		
		
		public event EventHandler<EventArgs> Started;
		public event EventHandler<ModuleEndedEventArgs> Ended;

		private ModulePresentation GetNewModulePresentation()
		{
			// Handlers are attached at creation so the Started and Ended events forward from the
			// first presentation event.
			var newPresentation = new ModulePresentation (_moduleFactory);
			newPresentation.Started += HandleStarted;
			newPresentation.Ended += HandleEnded;
			return newPresentation;
		}

		private void HandleEnded(object sender, ModuleEndedEventArgs e)
		{
			if (Ended != null) {
				Ended (this, e);
			}
		}

		private void HandleStarted(object sender, EventArgs e)
		{
			if (Started != null) {
				Started (this, e);
			}
		}
		
		private void AddRunnables()
		{
			AddStartRunnables ();
			AddEndRunnables ();
		}
		
		private void AddStartRunnables()
		{
			if (_startRunnables != null) {
				foreach (var startRunnable in _startRunnables) {
					ModulePresentation.AddStartRunnable (startRunnable);
				}
			}
		}
		
		private void AddEndRunnables()
		{
			if (_endRunnables != null) {
				foreach (var endRunnable in _endRunnables) {
					ModulePresentation.AddEndRunnable (endRunnable);
				}
			}
		}
		
		public void AddStartRunnable(IRunnable startRunnable)
		{
			_modulePresenter.AddStartRunnable (startRunnable);
		}
		
		public void AddEndRunnable(IRunnable endRunnable)
		{
			_modulePresenter.AddEndRunnable (endRunnable);
		}

		private void OnDestroy()
		{
			Dispose ();
		}

		public void Dispose ()
		{
			// Does nothing if the presentation was never created.
			if (_modulePresenter != null) {
				_modulePresenter.Started -= HandleStarted;
				_modulePresenter.Ended -= HandleEnded;
				_modulePresenter.Dispose ();
			}
		}
	}
}
