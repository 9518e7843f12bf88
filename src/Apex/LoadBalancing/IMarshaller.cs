/*
 * Hands an Action off so that it runs on the main thread.
 */
using System;

namespace Apex.LoadBalancing
{
	public interface IMarshaller
	{
		void ExecuteOnMainThread (Action a);
	}
}
