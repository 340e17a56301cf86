/*
 * Defines MomentaryKind with two members, and DisplayModeEnum, whose values count up from Tablet
 * at 0, so Phone is 1, List 2 and ListAndDetail 3.
 */
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared.Enums;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels
{
    public enum MomentaryKind
    {
        Behavior,
        Target
    }

	public enum DisplayModeEnum
	{
		Tablet = 0,
		Phone,
		List,
		ListAndDetail
	}


}
