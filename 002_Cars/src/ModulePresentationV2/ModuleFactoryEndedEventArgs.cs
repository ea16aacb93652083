/*
 * Event data that holds an integer resolution code as a public field.
 */
using System;

namespace ModulePresentationV2
{

	public class ModuleFactoryEndedEventArgs : EventArgs
	{
		public int ResolutionCode;
		
	}
}
