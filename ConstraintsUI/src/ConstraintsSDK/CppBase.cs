/*
 * Declares the contract for managed wrappers holding a native pointer and disposal state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;

namespace ConstraintsUI.ConstraintsSDK
{
	interface CppBase : IDisposable
	{
		IntPtr CppPtr { get; set; }
		bool CanDelete { get; set; }
		bool Disposed { get; set; }
	}
}
