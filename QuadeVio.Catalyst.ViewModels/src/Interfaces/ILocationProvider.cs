/*
 * Abstracts device location: whether it is available, capturing a pair of doubles, and the
 * permission status.
 */
using Plugin.Permissions.Abstractions;
using System;

namespace QuadeVio.Catalyst.ViewModels.Interfaces
{
	public interface ILocationProvider
	{
		bool IsLocationAvailable();
		Tuple<double, double> CaptureLocation();
		PermissionStatus GetPermissionStatus();
	}
}
