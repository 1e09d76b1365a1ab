/*
 * Holds one shared numeric value, 0x0101, in a static field that code elsewhere in the assembly
 * reads by class name.
 */
#region Namespace calls...
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Security.Principal;
#endregion

namespace App.Printing
{
    internal sealed class ConstantHolder
    {
        /// <summary>
        /// The field is neither const nor readonly, so any code in the assembly can reassign it at
        /// run time, and every later reader sees that new value.
        /// </summary>
        public static UInt32 ExpectedLibraryVersion = 0x0101;
    }
}
