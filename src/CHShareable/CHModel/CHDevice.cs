using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Classification of device types
/// </summary>
namespace CHModel
{
	internal enum CHDevice
	{
		iPhone = 0,
		iPad,
		iPhoneX,
		iPhoneSE,
		PixelXL2,
		/// <summary>
		/// Others is 5; a device inserted before it renumbers it.
		/// </summary>
		Others
	}
}
