/*
 * Base component for monitors: subclasses call OnReported to raise Reported and override CleanUp
 * to detach their sources.
 */
using System;
using UnityEngine;

namespace ModulePresentationV2
{
	public class AbstractMonitorBehaviour : MonoBehaviour, IMonitor
	{
		/// <summary>
		/// 条件が一致した時に発火します。
		/// </summary>
		public event EventHandler<EventArgs> Reported;
		
		/// <summary>
		/// The incoming args are not passed on. Subscribers get this component as sender and
		/// EventArgs.Empty.
		/// </summary>
		public void OnReported(EventArgs e)
		{
			if (Reported != null)
				Reported (this, EventArgs.Empty);
		}

		public virtual void CleanUp()
		{
		}
	}
}
