using System;

using App.Printing;
using Custom.RaldeRioAPI;

namespace Custom.RaldeRioAPI
{
	/// <summary>
	/// Represents a printer that is connected via Ethernet. 
	/// </summary>
	public class ETHDevice
	{
		/**
		 * @var IPAddress
		 * 	Type: string
		 *  The devices IP address
		 * @var IPPort
		 * 	Type: uint
		 * 	The devices IP port
		 * @var MACAddress
		 *  Type: string
		 * 	The devices MAC address
		 * @var DeviceName
		 * 	Type: string
		 *  The device name  
		 */
		private string IPAddress_m;

		/// <summary>
		/// The field initializer runs before either constructor body. The internal constructor
		/// relies on it, since without a store its property setters would throw
		/// NullReferenceException.
		/// </summary>
		private PrintBarcodeSettings.SettingsStore settings = new PrintBarcodeSettings.SettingsStore();

		/// <summary>
		/// Initializes a new instance of the <see cref="ETHDevice"/> class.
		/// </summary>
		public ETHDevice()
		{		
			// This replaces the store from the initializer, so the public constructor starts from
			// a fresh one.
			this.settings = new PrintBarcodeSettings.SettingsStore();
			// The default texts come from the COMPort table; each key less its offset must be
			// present, or construction throws KeyNotFoundException.
			this.IPAddress = COMPort.ConversionHelper.DecodeString(1269567080, 1, typeof(PrinterApi.UintIntPtrRefCall), 2);
			// The default is 9100, the usual TCP port for raw printing.
			this.IPPort = 9100u;
			this.MACAddress = COMPort.ConversionHelper.DecodeString(1269567085, 4, typeof(COMPort.Com_Settings_StopBits), 2);
			this.DeviceName = COMPort.ConversionHelper.DecodeString(1269567082, 3, typeof(ConstantHolder), 2);
		}

		/// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
		public string IPAddress
		{
			get
			{
				// Unlike the other three properties, the address is kept on this object, not in
				// the settings store.
				return this.IPAddress_m;
			}
			set
			{
				this.IPAddress_m = value;
			}
		}

		/// <summary>
        /// Gets or sets the IP port.
        /// </summary>
        /// <value>
        /// The IP port.
        /// </value>
		public uint IPPort
		{
			get
			{
				return this.settings.IPPort;
			}
			set
			{
				this.settings.IPPort = value;
			}
		}

		/// <summary>
        /// Gets or sets the MAC address.
        /// </summary>
        /// <value>
        /// The MAC address.
        /// </value>
		public string MACAddress
		{
			get
			{
				return this.settings.MACAddress;
			}
			// The setter is internal, so outside code cannot set the MAC address; inside, it is
			// filled from a native record.
			internal set
			{
				this.settings.MACAddress = value;
			}
		}

		/// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
		public string DeviceName
		{
			get
			{
				return this.settings.DeviceName;
			}
			internal set
			{
				this.settings.DeviceName = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ETHDevice"/> class.
		/// </summary>
		/// <param name="pVal">The native device record.</param>
		internal ETHDevice(DeviceInterop.DocumentInfoData pVal)
		{
			// Only these four fields are copied; the record's Payload is not kept.
			this.IPAddress = pVal.IPAddress;
			this.IPPort = pVal.IPPort;
			this.MACAddress = pVal.MACAddress;
			this.DeviceName = pVal.DeviceName;
		}

		/// <summary>
        /// Converts to the native device record.
        /// </summary>
        /// <returns>
        /// A new instance of the native device record.
        /// </returns>
		internal DeviceInterop.DocumentInfoData ToSettings()
		{
			// default() leaves Payload as a null array; only the four properties are filled in.
			DeviceInterop.DocumentInfoData data = default(DeviceInterop.DocumentInfoData);
			data.IPAddress = this.IPAddress;
			data.IPPort = this.IPPort;
			data.MACAddress = this.MACAddress;
			data.DeviceName = this.DeviceName;
			return data;
		}

		/// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
		public override string ToString()
		{
			return USBDevice.JoinArguments(new object[]
			{
				COMPort.DecodeString(1394001131, 0, null, 20),
				this.IPAddress,
				COMPort.ConversionHelper.DecodeString(1269567213, 0, typeof(PrinterApi.UintCall), 2),
				this.IPPort,
				USBDevice.DecodeString(null, 1375503248, null, 7),
				this.MACAddress,
				RaldeRioDevice.DecodeString(59167544, 1, 8, 31),
				this.DeviceName
			}, 316, 379);
		}
	}
}
