#region Using declarations
using System;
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
		private static extern IntPtr LOADOTHERLIBRARY(string funamename);
		
		[DllImport("Kernel32.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr cw_ModuleBaseAddi, string wrp_ProcessAddress);
		
		[DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
		private static extern bool FreeLibrary(IntPtr p);

		[DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
		internal static extern void ZeroMemory(IntPtr dstPtr, int length);
	#endregion imported

		#endregion

		public static Delegate GetDelegate<TDelegate>(string cu_LibraryName, string wrp_FuncName)
		{
			if (COMPort.ConversionHelper.PointerEquals(wrp_linedowcustomapi_lib, IntPtr.Zero, 'U', '*'))
			{
				wrp_linedowcustomapi_lib = LOADOTHERLIBRARY(cu_LibraryName);
			}

			if (COMPort.ConversionHelper.PointerEquals(wrp_linedowcustomapi_lib, IntPtr.Zero, '\u0086', 'ù'))
			{
				int wrp_intgetlogicerr_count = COMPort.GetLastErrorCode('ȣ', 'ȣ');
				if (wrp_intgetlogicerr_count == 126 && COMPort.ConversionHelper.Exists<string>(cu_LibraryName, 'ğ', 'ŏ'))
				{
					ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, COMPort.DecodeString(1394001383, 6, null, 21));
					throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_MISSING_CPP_REDISTRIBUABLE_PACKAGE, COMPort.DecodeFormat(typeof(PrinterApi.UintRefUintCall), 1215258683, wrp_FuncName, 5));
				}
				ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, COMPort.Format<object, object, string>(COMPort.DecodeString(1394001200, 0, null, 5), cu_LibraryName, wrp_intgetlogicerr_count, 941, 912));
				throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOT_LOADED, COMPort.Format<object, object, string>(COMPort.DecodeString(1394001201, 1, null, 22), cu_LibraryName, COMPort.GetLastErrorCode('ϖ', 'ϖ'), 179, 142));
			}

			IntPtr funAddress = GetProcAddress(wrp_linedowcustomapi_lib, wrp_FuncName);
			if (PrintBarcodeSettings.PointersDiffer(funAddress, IntPtr.Zero, 96, 56))
			{
				return PrintBarcodeSettings.GetDelegateForPointer<Type>(funAddress, typeof(TDelegate), 644, 691);
			}

			ErrorLogger.Write(ErrorLogger.GetSource(), ErrorLogger.ErrorLevel, string.Format(COMPort.ConversionHelper.DecodeString(1269567060, 3, typeof(COMPort.Com_Settings_Baudrate), 15), wrp_FuncName));
			throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_MISALIGNMENT, string.Format(USBDevice.DecodeString(null, 1375503335, null, 5), Marshal.GetLastWin32Error()));
		}
	
		public static bool UnloadLibrary()
		{
			bool lint_return_flow_control = false;
			if (PrintBarcodeSettings.PointersDiffer(wrp_linedowcustomapi_lib, IntPtr.Zero, 272, 328))
			{
				lint_return_flow_control = FreeLibrary(wrp_linedowcustomapi_lib);
				wrp_linedowcustomapi_lib = IntPtr.Zero;
			}
			return lint_return_flow_control;
		}
		static IntPtr wrp_linedowcustomapi_lib = IntPtr.Zero;

		public NativeMethods()
		{			
		}
	}
}
