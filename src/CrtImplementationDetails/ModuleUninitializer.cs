/*
 * Keeps a single stack of EventHandler callbacks and runs them when the current AppDomain unloads
 * or the process exits. The static constructor creates the shared lock and then the one instance,
 * whose constructor subscribes SingletonDomainUnload to both events. AddHandler pushes callbacks
 * under that lock, and SingletonDomainUnload enumerates the stack under the same lock, so the most
 * recently added handler runs first.
 */
using System;
using System.Collections;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : Stack
    {
        private static object @lock;
        internal static ModuleUninitializer _ModuleUninitializer;
        [SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
			bool lockTaken = false;
			try
			{
                RuntimeHelpers.PrepareConstrainedRegions();				
				Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler ahead of time so it can be called inside the constrained
                // region during unload.
                RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
        }
        [SecurityCritical]
        static ModuleUninitializer()
        {
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
        }
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
			System.EventHandler handler = new System.EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            // Nothing is popped when handlers run, so each handler is called once per event
            // raised.
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
		[SecurityCritical]
		[PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
			bool lockTaken = false;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((System.EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					(enumerator as IDisposable)?.Dispose();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
        }
    }
}
