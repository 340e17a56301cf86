/*
 * Raises events when the on-screen keyboard is shown or hidden.
 */
using System;
namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;
        event EventHandler KeyboardIsHidden;
    }
}
