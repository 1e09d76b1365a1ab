/*
 * Loads a native library once and returns typed delegates for its exported functions through
 * kernel32's LoadLibrary and GetProcAddress. A single static handle is shared by every call, so
 * the first library name loaded stays in use until UnloadLibrary frees it and resets the handle.
 * Load and lookup failures are logged, then raised as RaldeRioAPIWrapException with distinct error
 * kinds.
 */
#region Using declarations
using System;
using System.IO;
using System.Runtime.InteropServices;
using Custom.RaldeRioAPI;
#endregion

namespace App.Printing
{
	/// <summary>
    /// Loads a native library and binds its exported functions.
    /// </summary>
	internal sealed class NativeMethods
	{
		#region External

    #region Imported	
		[DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary")]
		private static extern IntPtr LoadLibrary(string fileName);
		
		[DllImport("Kernel32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr module, string procName);
		
		[DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
		private static extern bool FreeLibrary(IntPtr p);

		[DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
		internal static extern void ZeroMemory(IntPtr dstPtr, int length);
	#endregion imported

		#endregion

		public static Delegate GetDelegate<TDelegate>(string libraryName, string functionName)
		{
			// The library is loaded only while no handle is held, so a later call with a different
			// libraryName still resolves from the library loaded first.
			if (libraryHandle == IntPtr.Zero)
			{
				libraryHandle = LoadLibrary(libraryName);
			}

			if (libraryHandle == IntPtr.Zero)
			{
				int errorCode = Marshal.GetLastWin32Error();
				// Win32 error 126 means a module was not found; if the file itself exists, a
				// dependency of it is missing, which is reported as the missing-redistributable
				// error.
				if (errorCode == 126 && File.Exists(libraryName))
				{
					ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, COMPort.DecodeString(1394001383, 6, null, 21));
					throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_MISSING_CPP_REDISTRIBUABLE_PACKAGE, COMPort.DecodeFormat(typeof(PrinterApi.UintRefUintCall), 1215258683, functionName, 5));
				}
				ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, string.Format(COMPort.DecodeString(1394001200, 0, null, 5), libraryName, errorCode));
				throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOT_LOADED, string.Format(COMPort.DecodeString(1394001201, 1, null, 22), libraryName, Marshal.GetLastWin32Error()));
			}

			IntPtr funAddress = GetProcAddress(libraryHandle, functionName);
			if (funAddress != IntPtr.Zero)
			{
				// TDelegate must be a delegate type matching the export's signature; callers cast
				// the returned Delegate to TDelegate.
				return Marshal.GetDelegateForFunctionPointer(funAddress, typeof(TDelegate));
			}

			ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, string.Format(COMPort.ConversionHelper.DecodeString(1269567060, 3, typeof(COMPort.Com_Settings_Baudrate), 15), functionName));
			throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_MISALIGNMENT, string.Format(USBDevice.DecodeString(null, 1375503335, null, 5), Marshal.GetLastWin32Error()));
		}
	
		public static bool UnloadLibrary()
		{
			bool result = false;
			if (libraryHandle != IntPtr.Zero)
			{
				result = FreeLibrary(libraryHandle);
				// Clearing the handle lets the next GetDelegate call load the library again.
				libraryHandle = IntPtr.Zero;
			}
			return result;
		}
		static IntPtr libraryHandle = IntPtr.Zero;

		public NativeMethods()
		{			
		}
	}
}
