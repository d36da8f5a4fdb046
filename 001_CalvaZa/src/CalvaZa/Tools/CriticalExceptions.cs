/*
 * Classifies exceptions as critical after peeling off reflection wrappers, so that an error thrown
 * inside a method called through reflection is judged by its real type.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace CalvaZa.Tools
{
	internal static class CriticalExceptions
	{
		internal static bool IsCriticalException(Exception ex)
		{
			ex = Unwrap(ex);
			return
				ex is NullReferenceException ||
				ex is StackOverflowException ||
				ex is OutOfMemoryException ||
				ex is ThreadAbortException ||
				ex is SEHException ||
				ex is SecurityException;
		}

		/// <summary>
		/// This set is narrower than the one in IsCriticalException, because NullReferenceException
		/// and SEHException do not count as critical here.
		/// </summary>
		internal static bool IsCriticalApplicationException(Exception ex)
		{
			ex = Unwrap(ex);
			return
				ex is StackOverflowException ||
				ex is OutOfMemoryException ||
				ex is ThreadAbortException ||
				ex is SecurityException;
		}

		internal static Exception Unwrap(Exception ex)
		{
			while (ex.InnerException != null &&
				   ex is TargetInvocationException)
				ex = ex.InnerException;
			return ex;
		}
	}
}
